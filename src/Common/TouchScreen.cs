using UnityEngine;
using Common.EventSystem.Streams;
using Common.Pack;

namespace Common
{
    /// <summary>
    /// Клас отслеживания сенсорного экрана, который есть и в первом и во втором уровне
    /// Таким образом унифицируем систему игрока
    /// </summary>
    class TouchScreen : MonoBehaviour
    {
        /// <summary>
        /// Флаг, что происходит обработка тачей
        /// </summary>
        private bool _flagTouchActive = true;

        /// <summary>
        /// Когда запускаеться уровень, то в первую секунду можно глчнуть айфоном и перескочить на главное меню
        /// Фикс этой ошибки
        /// </summary>
        private bool _flagSleep = true;

        /// <summary>
        /// Сколько времени ещё длится оцепенение
        /// </summary>
        private float _sleepTime = 1f;

        #region Кнопка "Главное меню"

        /// <summary>
        /// Кнопка главного меню
        /// </summary>
        [SerializeField]
        private GameObject _buttonMainMenu;
        /// <summary>
        /// Screen-pixel bounds, while the collider is in world units; they match only if the camera
        /// maps one unit to one pixel with origin at screen centre.
        /// </summary>
        private float _screenHalf;
        private float _mainMenuBtn_fromY;
        private float _mainMenuBtn_toY;

        #endregion //Кнопка "Главное меню"

        /// <summary>
        /// При инициализации считаем границы по у кнопки главного меню
        /// </summary>
        private void Start()
        {
            _screenHalf = Screen.height * 0.5f;
            var box = _buttonMainMenu.GetComponent<BoxCollider>();
            // Lower edge of the collider converted from a centre-origin y to a bottom-origin touch
            // y.
            _mainMenuBtn_fromY = _buttonMainMenu.transform.position.y + box.center.y - box.size.y * 0.5f + _screenHalf;
            _mainMenuBtn_toY = _mainMenuBtn_fromY + box.size.y;
        }

        /// <summary>
        /// Проверка всех тачей, что сейчас на экране есть
        /// Если в границах кнопки главного меню, то диспатчим событие "выход в главное меню"
        /// Иначе шлём событие на того игрока, к чьей половине экрана относится тач
        /// </summary>
        private void Update()
        {
            // Ignores all touches for the first second after load.
            if (_flagSleep)
            {
                _sleepTime -= Time.deltaTime;
                if (_sleepTime < 0f)
                {
                    _flagSleep = false;
                }
                else
                {
                    return;
                }
            }

            if (!_flagTouchActive) return;

            for (int i = 0; i < Input.touchCount; i++)
            {
                float touchY;
                Touch thisTouch = Input.GetTouch(i);

                if (thisTouch.phase == TouchPhase.Began) //касание только началось
                {
                    touchY = Input.GetTouch(i).position.y;

                    // Menu button only reacts to a single-finger touch; after it fires, all touch
                    // handling stops for this scene.
                    if (Input.touchCount == 1 && touchY > _mainMenuBtn_fromY && touchY < _mainMenuBtn_toY)
                    {
                        _flagTouchActive = false;
                        GameStream.DispatchEvent(GameStreamEvent.OnTouchMainMenu);
                    }
                    else if (touchY > _screenHalf)
                    {
                        GameStream.DispatchEvent(GameStreamEvent.OnTouch, Players.Player2);
                    }
                    else
                    {
                        GameStream.DispatchEvent(GameStreamEvent.OnTouch, Players.Player1);
                    }
                }
            }
        }
    }
}
