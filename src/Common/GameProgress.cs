using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Common.Model;
using Common.Pack;
using Common.Sounds;

namespace Common
{
    using Customer = Common.Model.Customer;

    /// <summary>
    /// Класс, который хранит весь прогресс игры между сценами
    /// Сохраняется через DontDestroyOnLoad
    /// </summary>
    public class GameProgress : MonoBehaviour
    {
        /// <summary>
        /// Синглтон
        /// </summary>
        private static GameProgress _instance = null;

        /// <summary>
        /// Прогресс Первого игрока
        /// </summary>
        public static Player Player1Progress = new Player();

        /// <summary>
        /// Прогресс Второго игрока
        /// </summary>
        public static Player Player2Progress = new Player();

        /// <summary>
        /// Уровни, которые были сыграны
        /// </summary>
        public static Dictionary<Customer, bool> LevelsPlayed = new Dictionary<Customer, bool>();

        /// <summary>
        /// Время между стартом уровня и доступностью действий в сцене
        /// </summary>
        public static float TimeDelayStartAction = 4f;

        /// <summary>
        /// Время между концом уровня и стартом уровня
        /// </summary>
        public static float TimeDelayEndLevel = 3f;

        /// <summary>
        /// Время после дуэли за таинственную коробку до того, как карты уходят
        /// </summary>
        public static float TimeDelayPlayerMysteryBoxSuccess = 2f;

        /// <summary>
        /// Звуки игры
        /// </summary>
        [SerializeField] private Sounds.Sounds _childSounds;
        /// <summary>
        /// Scene-independent access to the sounds component serialized on the persistent prefab;
        /// the static form goes through Instance, so it can create the object on first use.
        /// </summary>
        public Sounds.Sounds ChildSounds { get { return _childSounds; } }
        public static Sounds.Sounds Sounds { get { return Instance.ChildSounds; } }

        /// <summary>
        /// Флаг, что ещё показывается стартовый экран
        /// </summary>
        private static bool _splashScreen = true;

        /// <summary>
        /// Создание экземпляра самого себя - синглтон
        /// </summary>
        private static GameProgress Instance
        {
            // Lazy lookup: first by the "GameProgress" tag in the loaded scenes, then by
            // instantiating the prefab from Resources.
            get
            {
                if (_instance == null)
                {
                    try
                    {
                        // Throws if no tagged object exists or it lacks the component; both cases
                        // fall through to creating a fresh instance.
                        _instance = GameObject.FindGameObjectWithTag("GameProgress").GetComponent<GameProgress>();
                    }
                    catch (System.Exception)
                    {
                        CreateInstance();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Принудительная загрузка GameProgress
        /// </summary>
        public static void CreateInstance()
        {
            // Guard so a second call never spawns a duplicate persistent object.
            if (_instance == null)
            {
                // Requires a prefab named "__GameProgress" under a Resources folder, or
                // Instantiate receives null and throws.
                GameObject go = Resources.Load("__GameProgress") as GameObject;
                _instance = ((GameObject)Instantiate(go)).GetComponent<GameProgress>();
                // Drops the "(Clone)" suffix so the object keeps the prefab's name.
                _instance.name = go.name;
            }
        }

        /// <summary>
        /// Чтобы данные сохранялись при перезагрузке уровней
        /// </summary>
        private void Awake()
        {
            // Keeps this object, and the serialized sounds on it, alive across
            // Application.LoadLevel calls.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// При нажатии escape - проверка: если Intro значит выходим, иначе - на главную в главном меню
        /// </summary>
        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (Application.loadedLevelName.Equals("Intro"))
                {
                    // Kills the process outright instead of Application.Quit; only the Intro scene
                    // exits, every other scene returns to the menu.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                else
                {
                    ToMainMenu();
                }
            }
        }

        /// <summary>
        /// Очистка прогресса
        /// Подгонка размера камеры под любое разрешение экрана
        /// </summary>
        private void Start()
        {
            // Start runs once for the persistent object, so progress is reset only at first
            // launch; later resets happen in ToMainMenu.
            ClearProgress();
            FitToScreen();
        }

        /// <summary>
        /// Событие, что загружен уровень
        /// Подгоняем размер сцены, вешаем отработанных кьюсомеров, запускаем музычку
        /// </summary>
        private void OnLevelWasLoaded()
        {
            // Any loaded scene ends the splash state, which switches FitToScreen to the in-game
            // sizes.
            _splashScreen = false;
            FitToScreen();

            try
            {
                // Scene names must match Customer enum names exactly; non-customer scenes such as
                // Intro fail to parse and are silently skipped.
                LevelsPlayed[(Customer)System.Enum.Parse(typeof(Customer), Application.loadedLevelName)] = true;
            }
            catch (System.Exception) { }

            // Scenes not listed leave the current track playing unchanged.
            switch (Application.loadedLevelName)
            {
                case "Intro":
                    Sounds.PlayTrack("MainMenu");
                    break;
                case "Clown":
                    Sounds.PlayTrack("Game");
                    break;
                case "Family":
                    Sounds.PlayTrack("Game");
                    break;
                case "Kid":
                    Sounds.PlayTrack("Game");
                    break;
                case "MovieStar":
                    Sounds.PlayTrack("Game");
                    break;
                case "Robber":
                    Sounds.PlayTrack("Game");
                    break;
                case "Slob":
                    Sounds.PlayTrack("Game");
                    break;
                case "WarHero":
                    Sounds.PlayTrack("Game");
                    break;
            }
        }

        /// <summary>
        /// Подгоняем размер сцены под разрешение экрана
        /// </summary>
        private static void FitToScreen()
        {
            // Aspect ratio threshold: below 0.6 (tall portrait) size is driven by width, otherwise
            // by a fixed height.
            float cutline = 0.6f;
            float realScreen = (float)Screen.width / Screen.height;

            if (realScreen < cutline)
            {
                // Keeps a fixed world width visible: e.g. 480x1024 in splash gives 480/480*512 =
                // 512 units half-height.
                Camera.main.orthographicSize = (_splashScreen ? 480f : 499f) / Screen.width * (Screen.height / 2f);
            }
            else
            {
                // Half of the design height, since orthographicSize is half the vertical view: 800
                // gives 400.
                Camera.main.orthographicSize = (_splashScreen ? 800f : 834f) * 0.5f;
            }
        }

        /// <summary>
        /// Очистка игрового прогресса
        /// </summary>
        private static void ClearProgress()
        {
            // Rebuilds the table with every customer unplayed; its insertion order is the index
            // order LoadRandomCustomer relies on.
            LevelsPlayed.Clear();

            LevelsPlayed.Add(Customer.Clown, false);
            LevelsPlayed.Add(Customer.Family, false);
            LevelsPlayed.Add(Customer.Kid, false);
            LevelsPlayed.Add(Customer.MovieStar, false);
            LevelsPlayed.Add(Customer.Robber, false);
            LevelsPlayed.Add(Customer.Slob, false);
            LevelsPlayed.Add(Customer.WarHero, false);

            // Only the done-customer lists are reset; held food, trash and LastWon are left as
            // they are.
            Player1Progress.CustomersDone.Clear();
            Player2Progress.CustomersDone.Clear();
        }

        /// <summary>
        /// Метод загрузки случайного кьюстомера из ещё не сыгранных
        /// </summary>
        public static void LoadRandomCustomer()
        {
            // Collects indices of unplayed customers in dictionary enumeration order.
            List<int> idx = new List<int>();
            for (int i = 0; i < LevelsPlayed.Count; i++)
            {
                var customer = LevelsPlayed.ElementAt(i);
                if (!customer.Value)
                {
                    idx.Add(i);
                }
            }

            // If every level is played, idx is empty and idx[0] throws; callers must go to
            // ToMainMenu before that.
            var rand = Random.Range(0, idx.Count);
            string level = LevelsPlayed.ElementAt(idx[rand]).Key.ToString();

            // 7 is the total customer count, so any level after the first gets the shorter 2 s
            // start delay.
            if (idx.Count < 7)
            {
                TimeDelayStartAction = 2f;
            }

            Application.LoadLevel(level);
        }

        /// <summary>
        /// Метод, который загружает главное меню после переигрывания всех уровней
        /// </summary>
        public static void ToMainMenu()
        {
            ClearProgress();
            // Restores the long first-level delay that LoadRandomCustomer shortened.
            TimeDelayStartAction = 4f;
            Application.LoadLevel("Intro");
        }

        /// <summary>
        /// Проверка, передал ли второй игрок что-то первому
        /// </summary>
        /// <returns></returns>
        public static HandPack HandCheck()
        {
            // A food held by player 2 but not player 1 is what player 1 can take; with several
            // matches the last one enumerated wins, with none it stays Empty.
            FoodType takeFrom2 = FoodType.Empty;
            // Indexes player 1's table by player 2's keys, so both HoldedFood dictionaries must
            // contain the same keys or this throws.
            foreach (var item in Player2Progress.HoldedFood.Where((pair) =>  Player2Progress.HoldedFood[pair.Key] && !Player1Progress.HoldedFood[pair.Key]))
            {
                takeFrom2 = item.Key;
            }

            FoodType takeFrom1 = FoodType.Empty;
            foreach (var item in Player1Progress.HoldedFood.Where((pair) => Player1Progress.HoldedFood[pair.Key] && !Player2Progress.HoldedFood[pair.Key]))
            {
                takeFrom1 = item.Key;
            }

            return new HandPack()
            {
                Player1TakeFromPlayer2 = takeFrom2,
                Player2TakeFromPlayer1 = takeFrom1
            };
        }
    }
}
