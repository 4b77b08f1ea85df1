/*
 * Scene entry point for a level: Awake records the main thread, and Start builds a ViewPack from
 * the inspector-assigned player areas. It then creates the controller that matches the loaded
 * scene's name. OnDestroy disposes that controller, and IsMainThread lets any code compare its
 * thread with the recorded one.
 */
using System.Threading;
using Cave.Core;
using Common;
using Common.EventSystem.Streams;
using Common.Pack;
using Customer.Clown.Proxy;
using UnityEngine;
using Event = Common.EventSystem.BaseEvent;
using Proxy = Customer.Clown.Proxy;

namespace Cave.Core
{
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// Static so that IsMainThread can be read without a Main instance; it holds the thread id
        /// captured in Awake.
        /// </summary>
        private static int _mainThreadId;

        public Transform Player1Area;
        public Transform Player1MessArea;
        public Transform Player1TrashArea;
        public GameObject Player1Checks;
        public Transform Player2Area;
        public Transform Player2MessArea;
        public Transform Player2TrashArea;
        public GameObject Player2Checks;

        /// <summary>
        /// The single controller for this level, chosen in Init and disposed in OnDestroy.
        /// </summary>
        IController _controller;

        public void Awake()
        {
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        public void Start()
        {
            // A level's scene is named after its customer.
            Init(Application.loadedLevelName);
        }


        /// <summary>
        /// The switch is an exact, case-sensitive string match against seven names. Any other name
        /// leaves _controller null, so no listeners are registered.
        /// </summary>
        public void Init(string customer)
        {
            ViewPack viewPack = new ViewPack
            {
                Player1Area = Player1Area,
                Player1MessArea = Player1MessArea,
                Player1TrashArea = Player1TrashArea,
                Player1Checks = Player1Checks,
                Player2Area = Player2Area,
                Player2MessArea = Player2MessArea,
                Player2TrashArea = Player2TrashArea,
                Player2Checks = Player2Checks
            };

            switch (customer)
            {
               case "Clown":
                    _controller = new ControllerClown(this, viewPack);
                    break;
               case "Kid":
                    _controller = new ControllerKid(this, viewPack);
                    break;
               case "Family":
                    _controller = new ControllerFamily(this, viewPack);
                    break;
                case "Robber":
                     _controller = new ControllerRobber(this, viewPack);
                     break;
                case "WarHero":
                    _controller = new ControllerWarHero(this, viewPack);
                    break;
                case "Slob":
                    _controller = new ControllerSlob(this, viewPack);
                    break;
                case "MovieStar":
                    _controller = new ControllerMovieStar(this, viewPack);
                    break;
            }
        }

        public void OnGUI()
        {
        }

        public void OnApplicationQuit()
        {
        }

        public void OnDestroy()
        {
            try
            {
                // The empty catch swallows any exception from Dispose, including the one thrown
                // when Init matched no name and _controller is still null.
                _controller.Dispose();
            }
            catch
            {
            }
        }

        public static bool IsMainThread
        {
            // True only on the thread that ran Awake; compares ManagedThreadId values.
            get { return Thread.CurrentThread.ManagedThreadId == _mainThreadId; }
        }

        public void LoadMainMenu()
        {
            GameProgress.ToMainMenu();
        }
    }
}
