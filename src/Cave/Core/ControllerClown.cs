/*
 * Runs a two-player Clown level by wiring the shared GameStream to GameProxy, which holds the game
 * logic, and to ViewProxy, which draws the result. The constructor resets both players' progress,
 * registers three handlers, and schedules the first card. Touch, view and game events each go to
 * their own handler, and all three share two flags: one blocks shouting and one routes taps to the
 * mystery box. Every delayed step runs as a coroutine on Main through Utils.SetTimer, so
 * Main.StopAllCoroutines cancels every pending step at once. Game over records the winner and
 * loads the end screen, and Dispose removes every listener the constructor added.
 */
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
    public class ControllerClown : IController
    {
        /// <summary>
        /// The scene's Main behaviour, which hosts every timer coroutine and carries the
        /// PlayMakerFSM that receives the menu lever event.
        /// </summary>
        private readonly Main _main;
        /// <summary>
        /// When true, a tap no longer shouts. BlockInput sets it from its payload, CardsReady
        /// clears it, and mystery box start, mystery box done and game over force it to true.
        /// </summary>
        private bool _flagInputOff;
        /// <summary>
        /// True from OnMysteryBox until OnMysteryBoxDone; while it is set, taps are forwarded as
        /// mystery box presses.
        /// </summary>
        private bool _flagMysteryBox;

        public ControllerClown(Main main, ViewPack viewPack)
        {
           _flagInputOff = false;
            _main = main;
            // Set on the pack before InitViewManager passes it to ViewProxy.Init, so the view
            // receives a pack that already holds Main's GameObject.
            viewPack.MainGO = _main.gameObject;

            // Both players start the level with no win flag, an empty trash, and each of the three
            // foods marked as not held. The collection is cleared before the adds so the three
            // entries go into an empty collection.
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
         
            InitTouchManager();
            InitViewManager(viewPack);
            InitGameManager();
            // Scheduled last, after every listener is registered, so the first card is requested
            // once TimeDelayStartAction has elapsed.
            _main.StartCoroutine(Utils.SetTimer(GameProgress.TimeDelayStartAction, GameProxy.GameNextCard));
		}

        private void InitTouchManager()
        {
            GameStream.AddEventListener(GameStreamEvent.OnTouch, ETouchManager);
            GameStream.AddEventListener(GameStreamEvent.OnTouchMainMenu, ETouchManager);
        }

        private void ETouchManager(Event e)
        {
            // For OnTouch the payload is the Players value of the player who tapped;
            // OnTouchMainMenu does not read it.
            var data = ((StreamEvent)e).Data;

            switch ((GameStreamEvent)e.Type)
            {
                case GameStreamEvent.OnTouch:
                { 
					// The two checks are independent. During a mystery box both flags are true, so
					// a tap sends only the box press, with no shout and no tap sound.
					if (!_flagInputOff)
					{
                        GameProxy.OnShout((Players)data);
                        GameProgress.Sounds.PlaySound("Tap");
                    }

					if(_flagMysteryBox)
					{
						GameProxy.OnMysteryBoxPress((Players)data);
					}
                                   
                    break;
                }
                case GameStreamEvent.OnTouchMainMenu:
                        // Sends the "LeverOff" event to the PlayMakerFSM on Main's GameObject.
                        _main.GetComponent<PlayMakerFSM>().Fsm.Event("LeverOff");
                    break;
            }
        }

        private void InitViewManager(ViewPack viewPack)
        {
            ViewProxy.Init(viewPack);
            GameStream.AddEventListener(GameStreamEvent.GenerateNextCard, EViewMananger);
            GameStream.AddEventListener(GameStreamEvent.BlockInput, EViewMananger);
            GameStream.AddEventListener(GameStreamEvent.CardsReady, EViewMananger);
            GameStream.AddEventListener(GameStreamEvent.OnHandDone, EViewMananger);
			GameStream.AddEventListener(GameStreamEvent.GetMysteryBox, EViewMananger);
        }

        private void EViewMananger(Event e)
        {
            var data = ((StreamEvent)e).Data;

            switch ((GameStreamEvent)e.Type)
            {
                case GameStreamEvent.GenerateNextCard:
                    ViewProxy.HideSuggestionMessages();
                    // The payload is a delay in seconds, after which GameNextCard runs. The timer
                    // lives on Main, so OnMysteryBox or game over can cancel it.
                    _main.StartCoroutine(Utils.SetTimer((float)data, GameProxy.GameNextCard));
                    break;
                case GameStreamEvent.BlockInput:
                    // The payload is the new blocked state itself, so the same event can block or
                    // unblock input.
                    _flagInputOff = (bool)data;
                    break;
                case GameStreamEvent.CardsReady:
                    // Input comes back at once, while CardsDown waits for the payload's number of
                    // seconds.
                    _flagInputOff = false;

                    _main.StartCoroutine(Utils.SetTimer((float)data, ViewProxy.CardsDown));
                    break;
                case GameStreamEvent.OnHandDone:
                    GameProxy.OnHandDone((Players)data);
                    break;
                case GameStreamEvent.GetMysteryBox:
                   GameProxy.SetMysteriesBox((MysteryBoxPack)data);
                   // The mystery box is stopped after a fixed 8 seconds unless the
                   // OnMysteryBox case has already stopped all coroutines on Main.
                   _main.StartCoroutine(Utils.SetTimer(8, GameProxy.StopMysteryBox));
                   break;
            }
        }

        private void InitGameManager()
        {
            GameProxy.Init(_main);
            GameStream.AddEventListener(GameStreamEvent.CreateCard, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.ViewMessage, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.ViewWarning, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.SetCheckImages, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.ToTrash, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.FromTrash, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.Rat, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.GameOver, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.OnHand, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.OnMysteryBox, EGameManager);
            GameStream.AddEventListener(GameStreamEvent.OnMysteryBoxDone, EGameManager);
        }

        private void EGameManager(Event e)
        {
            var data = ((StreamEvent)e).Data;

            switch ((GameStreamEvent)e.Type)
            {
                case GameStreamEvent.CreateCard:
                  ViewProxy.HideMessages();
                  // Old messages are hidden before the new card is built, so they do not stay over
                  // it.
                  ViewProxy.BuildCard((GeneratedCard)data);
                  break;
                case GameStreamEvent.ViewMessage:
                  ViewProxy.ShowMessage((MessPack)data);
                  break;
                case GameStreamEvent.ViewWarning:
                  ViewProxy.ShowMessageWarning((Players)data);
                  break;
                case GameStreamEvent.SetCheckImages:
                        // Each result pairs a sound with its view update: "Success" for food
                        // checks and "Wrong" for trashing.
                        GameProgress.Sounds.PlaySound("Success");
                        ViewProxy.ShowFoodChecks((ChecksPack)data);
                  break;
                case GameStreamEvent.ToTrash:
                        GameProgress.Sounds.PlaySound("Wrong");
                        ViewProxy.ToTrash((TrashPack)data);
                  break;
                case GameStreamEvent.FromTrash:
                  ViewProxy.ExtractByTrash((Players)data);
                  break;
                case GameStreamEvent.Rat:
                  ViewProxy.OnRat((RatPack)data);
                  break;
                case GameStreamEvent.OnHand:
                  ViewProxy.OnHand((HandPackGameSend)data);
                  break;
				case GameStreamEvent.OnMysteryBox:
					// Stopping all coroutines on Main also drops any pending next-card or
					// CardsDown timer. After that, input is blocked, box mode is on, and the view
					// retrieves the box.
					_main.StopAllCoroutines();
						_flagMysteryBox = true;
						_flagInputOff = true;
						ViewProxy.RetrieveMysteryBox();
				  break;
                // Input stays off here; it comes back only when a CardsReady event arrives.
                case GameStreamEvent.OnMysteryBoxDone:
                    _flagMysteryBox = false;
                    _flagInputOff = true;
                    // Box mode ends and the cards go down after the payload's delay in seconds,
                    // while shouting stays blocked.
                    _main.StartCoroutine(Utils.SetTimer((float)data, ViewProxy.CardsDown));
                    break;
                // Only GameOver reaches this branch among the registered events. Its data is the
                // winning player, and any value other than Player1 counts as a Player2 win.
                default:
                  _main.StopAllCoroutines();

                  _flagInputOff = true;

                  if ((Players)data == Players.Player1)
                  {
                      // Only the winner gets Clown added to CustomersDone and LastWon set. The
                      // loser keeps the false value that the constructor set.
                      GameProgress.Player1Progress.CustomersDone.Add(Common.Model.Customer.Clown);
                      GameProgress.Player1Progress.LastWon = true;
					}
				  else
                  {
                      GameProgress.Player2Progress.CustomersDone.Add(Common.Model.Customer.Clown);
					  GameProgress.Player2Progress.LastWon = true;
				  }

				  // Both proxies are erased right away, while the end screen waits for
				  // TimeDelayEndLevel. The StopAllCoroutines above keeps earlier timers from
				  // firing in between.
				  ViewProxy.Erase();
                  GameProxy.Erase();

                  _main.StartCoroutine(Utils.SetTimer(GameProgress.TimeDelayEndLevel, LoadEndScreen));
                  break;
            }
        }

        private void LoadEndScreen()
        {
            // Loads the "EndScreen" scene by name.
            Application.LoadLevel("EndScreen");
        }

        public void Dispose()
        {
            // GameStream is reached statically, so each registration from the constructor is
            // removed here. Without this, the handlers would keep receiving events after the
            // level's Main is gone.
            GameStream.RemoveEventListener(GameStreamEvent.OnTouch, ETouchManager);
            GameStream.RemoveEventListener(GameStreamEvent.OnTouchMainMenu, ETouchManager);
            GameStream.RemoveEventListener(GameStreamEvent.GenerateNextCard, EViewMananger);
            GameStream.RemoveEventListener(GameStreamEvent.BlockInput, EViewMananger);
            GameStream.RemoveEventListener(GameStreamEvent.CardsReady, EViewMananger);
            GameStream.RemoveEventListener(GameStreamEvent.CreateCard, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.ViewMessage, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.ViewWarning, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.SetCheckImages, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.ToTrash, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.FromTrash, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.Rat, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.GameOver, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.OnHand, EGameManager);
            GameStream.RemoveEventListener(GameStreamEvent.OnHandDone, EViewMananger);
			GameStream.RemoveEventListener(GameStreamEvent.OnMysteryBox, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.GetMysteryBox, EViewMananger);
            GameStream.RemoveEventListener(GameStreamEvent.OnMysteryBoxDone, EGameManager);
        }
    }
}
