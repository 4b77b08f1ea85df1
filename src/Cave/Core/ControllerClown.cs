using Common;
using Common.EventSystem;
using Common.EventSystem.Streams;
using Common.Model;
using Common.Pack;
using Customer.Clown.Proxy;
using UnityEngine;
using Event = Common.EventSystem.BaseEvent;
using Proxy = Customer.Clown.Proxy;
using Common.Utils;

namespace Cave.Core
{
    /// <summary>
    /// Drives the Clown level: resets both players' progress, routes stream events to GameProxy and
    /// ViewProxy, and records the winner before loading the end screen.
    /// </summary>
    public class ControllerClown : IController
    {
        private readonly Main _main;
        /// <summary>
        /// While set, lever pulls neither shout nor play the tap sound. Card changes, the mystery
        /// box and the win path set it.
        /// </summary>
        private bool _flagInputOff;
        /// <summary>
        /// While set, lever pulls are also forwarded as mystery-box presses, even when normal input
        /// is off.
        /// </summary>
        private bool _flagMysteryBox;

        public ControllerClown(Main main, ViewPack viewPack)
        {
           _flagInputOff = false;
            _main = main;
            viewPack.MainGO = _main.gameObject;

            // Both players start with all three Clown foods marked unheld. Clear runs before Add
            // because adding a key that is already present throws.
            GameProgress.Player1Progress.LastWon = false;
            GameProgress.Player1Progress.InTrash.Clear();
            GameProgress.Player1Progress.HoldedFood.Clear();
            GameProgress.Player1Progress.HoldedFood.Add(FoodType.Food1, false);
            GameProgress.Player1Progress.HoldedFood.Add(FoodType.Food2, false);
            GameProgress.Player1Progress.HoldedFood.Add(FoodType.Food3, false);
          
            GameProgress.Player2Progress.LastWon = false;
            GameProgress.Player2Progress.InTrash.Clear();
            GameProgress.Player2Progress.HoldedFood.Clear();
            GameProgress.Player2Progress.HoldedFood.Add(FoodType.Food1, false);
            GameProgress.Player2Progress.HoldedFood.Add(FoodType.Food2, false);
            GameProgress.Player2Progress.HoldedFood.Add(FoodType.Food3, false);
         
            // Listeners are registered before the timed first card so no early stream event is
            // missed.
            InitTouchManager();
            InitViewManager(viewPack);
            InitGameManager();
            _main.StartCoroutine(Utils.SetTimer(GameProgress.TimeDelayStartAction, GameProxy.GameNextCard));
		}

        private void InitTouchManager()
        {
            GameStream.AddEventListener(GameStreamEvent.PlayerPulled, ETouchManager);
            GameStream.AddEventListener(GameStreamEvent.PlayerReleased, ETouchManager);
        }

        private void ETouchManager(Event e)
        {
            var data = ((StreamEvent)e).Data;

            switch ((GameStreamEvent)e.Type)
            {
                case GameStreamEvent.PlayerPulled:
                { 
					if (!_flagInputOff)
					{
                        GameProxy.OnShout((Players)data);
                        GameProgress.Sounds.PlaySound("Tap");
                    }

					// Checked separately from _flagInputOff so a press during the mystery box
					// still reaches it while shouting is blocked.
					if(_flagMysteryBox)
					{
						GameProxy.OnMysteryBoxPress((Players)data);
					}
                                   
                    break;
                }
                case GameStreamEvent.PlayerReleased:
                        // Every release sends "LeverOff" to the PlayMakerFSM on the Main object,
                        // whichever player released.
                        _main.GetComponent<PlayMakerFSM>().Fsm.Event("LeverOff");
                    break;
            }
        }

        private void InitViewManager(ViewPack viewPack)
        {
            ViewProxy.Init(viewPack);
            GameStream.AddEventListener(GameStreamEvent.GameChangeCard, EViewMananger);
            GameStream.AddEventListener(GameStreamEvent.ChangeCardInputOff, EViewMananger);
            GameStream.AddEventListener(GameStreamEvent.ChangeCardDone, EViewMananger);
            GameStream.AddEventListener(GameStreamEvent.CheckHandDone, EViewMananger);
			GameStream.AddEventListener(GameStreamEvent.InitialMysteryBoxView, EViewMananger);
        }

        private void EViewMananger(Event e)
        {
            var data = ((StreamEvent)e).Data;

            switch ((GameStreamEvent)e.Type)
            {
                case GameStreamEvent.GameChangeCard:
                    ViewProxy.HideSuggestionMessages();
                    // Data is the delay in seconds before the next card is dealt.
                    _main.StartCoroutine(Utils.SetTimer((float)data, GameProxy.GameNextCard));
                    break;
                case GameStreamEvent.ChangeCardInputOff:
                    _flagInputOff = (bool)data;
                    break;
                case GameStreamEvent.ChangeCardDone:
                    // Input is turned back on straight away, before the delayed CardsDown runs.
                    _flagInputOff = false;

                    _main.StartCoroutine(Utils.SetTimer((float)data, ViewProxy.CardsDown));
                    break;
                case GameStreamEvent.CheckHandDone:
                    GameProxy.OnHandDone((Players)data);
                    break;
                case GameStreamEvent.InitialMysteryBoxView:
                   GameProxy.SetMysteriesBox((MysteryBoxPack)data);
                   // The mystery box is stopped after a fixed 8 seconds unless the
                   // RetrieveMysteryBox case has already stopped all coroutines on Main.
                   _main.StartCoroutine(Utils.SetTimer(8, GameProxy.StopMysteryBox));
                   break;
            }
        }

        private void InitGameManager()
        {
            GameProxy.Init(_main);
            GameStream.AddEventListener(GameStreamEvent.GameNewCard, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.GameSuggestionMessage, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.GameSuggestionMessageWarning, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.GameFoodChecks, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.GameFoodTrash, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.GameTrashExtract, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.GameRat, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.GameWin, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.FoodHand, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.RetrieveMysteryBox, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.DoneMysteryBox, EGameManager);
        }

        private void EGameManager(Event e)
        {
            var data = ((StreamEvent)e).Data;

            switch ((GameStreamEvent)e.Type)
            {
                case GameStreamEvent.GameNewCard:
                  ViewProxy.HideMessages();
                  ViewProxy.BuildCard((GeneratedCard)data);
                  break;
                case GameStreamEvent.GameSuggestionMessage:
                  ViewProxy.ShowMessage((MessPack)data);
                  break;
                case GameStreamEvent.GameSuggestionMessageWarning:
                  ViewProxy.ShowMessageWarning((Players)data);
                  break;
                case GameStreamEvent.GameFoodChecks:
                        GameProgress.Sounds.PlaySound("Success");
                        ViewProxy.ShowFoodChecks((ChecksPack)data);
                  break;
                case GameStreamEvent.GameFoodTrash:
                        GameProgress.Sounds.PlaySound("Wrong");
                        ViewProxy.ToTrash((TrashPack)data);
                  break;
                case GameStreamEvent.GameTrashExtract:
                  ViewProxy.ExtractByTrash((Players)data);
                  break;
                case GameStreamEvent.GameRat:
                  ViewProxy.OnRat((RatPack)data);
                  break;
                case GameStreamEvent.FoodHand:
                  ViewProxy.OnHand((HandPackGameSend)data);
                  break;
				case GameStreamEvent.RetrieveMysteryBox:
					// This also cancels any pending next-card, CardsDown or mystery-box timer
					// started on Main.
					_main.StopAllCoroutines();
						_flagMysteryBox = true;
						_flagInputOff = true;
						ViewProxy.RetrieveMysteryBox();
				  break;
                // Input stays off here; it comes back only when a ChangeCardDone event arrives.
                case GameStreamEvent.DoneMysteryBox:
                    _flagMysteryBox = false;
                    _flagInputOff = true;
                    _main.StartCoroutine(Utils.SetTimer((float)data, ViewProxy.CardsDown));
                    break;
                // Only GameWin reaches this branch among the registered events. Its data is the
                // winning player, and any value other than Player1 counts as a Player2 win.
                default:
                  // Stops pending timers so no card or view callback runs after the level is
                  // erased.
                  _main.StopAllCoroutines();

                  _flagInputOff = true;

                  if ((Players)data == Players.Player1)
                  {
                      GameProgress.Player1Progress.CustomersDone.Add(Common.Model.Customer.Clown);
                      GameProgress.Player1Progress.LastWon = true;
					}
				  else
                  {
                      GameProgress.Player2Progress.CustomersDone.Add(Common.Model.Customer.Clown);
					  GameProgress.Player2Progress.LastWon = true;
				  }

				  // The view is erased before the game state, and the end screen loads only after
				  // TimeDelayEndLevel seconds.
				  ViewProxy.Erase();
                  GameProxy.Erase();

                  _main.StartCoroutine(Utils.SetTimer(GameProgress.TimeDelayEndLevel, LoadEndScreen));
                  break;
            }
        }

        private void LoadEndScreen()
        {
            Application.LoadLevel("EndScreen");
        }

        /// <summary>
        /// Removes every listener added in the three Init methods so a later level does not receive
        /// this controller's events.
        /// </summary>
        public void Dispose()
        {
            GameStream.RemoveEventListener(GameStreamEvent.PlayerPulled, ETouchManager);
            GameStream.RemoveEventListener(GameStreamEvent.PlayerReleased, ETouchManager);
            GameStream.RemoveEventListener(GameStreamEvent.GameChangeCard, EViewMananger);
            GameStream.RemoveEventListener(GameStreamEvent.ChangeCardInputOff, EViewMananger);
            GameStream.RemoveEventListener(GameStreamEvent.ChangeCardDone, EViewMananger);
            GameStream.RemoveEventListener(GameStreamEvent.GameNewCard, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.GameSuggestionMessage, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.GameSuggestionMessageWarning, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.GameFoodChecks, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.GameFoodTrash, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.GameTrashExtract, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.GameRat, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.GameWin, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.FoodHand, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.CheckHandDone, EViewMananger);
			GameStream.RemoveEventListener(GameStreamEvent.RetrieveMysteryBox, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.InitialMysteryBoxView, EViewMananger);
            GameStream.RemoveEventListener(GameStreamEvent.DoneMysteryBox, EGameManager);
        }
    }
}
