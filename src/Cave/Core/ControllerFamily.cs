/*
 * Runs one two-player level by wiring the shared GameStream event bus to GameProxy, which drives
 * the game, and ViewProxy, which draws it. The constructor resets both players' per-level progress
 * in the static GameProgress, registers three handlers that each own a group of event types, and
 * schedules the first card after a start delay. ETouchManager turns player touches into shouts or
 * mystery-box presses, EViewMananger paces the cards and gates input, and EGameManager forwards
 * results to the view and ends the level. Two private flags shared by these handlers decide which
 * touches count, and Dispose must be called to unregister every handler.
 */
using UnityEngine;
using Common;
using Common.Pack;
using Common.Utils;
using Common.EventSystem;
using Common.EventSystem.Streams;
using Common.Model;
using Customer.Family.Proxy;

namespace Cave.Core
{
	public class ControllerFamily : IController
	{
		/// <summary>
		/// Host MonoBehaviour that runs every delay timer through StartCoroutine, so
		/// StopAllCoroutines on it cancels all pending next-card, cards-down and mystery-box timers
		/// at once.
		/// </summary>
		private readonly Main _main;
		/// <summary>
		/// When true, player touches give no shout and no tap sound; it is set from BlockInput
		/// data, cleared by CardsReady, and forced true by GameOver, OnMysteryBox and
		/// OnMysteryBoxDone.
		/// </summary>
		private bool _flagInputOff = false;
		
		// to prevent several mystery boxes in one turn
		// used because we need to differentiate the touches from mystery boxes and bounds buttons
		private bool _flagMysteryBox = false;
		
		/// <summary>
		/// Order matters here: MainGO is set before InitViewManager hands the pack to
		/// ViewProxy.Init, touch and view listeners are in place before GameProxy.Init is called,
		/// and the first GameNextCard fires only after TimeDelayStartAction seconds.
		/// </summary>
		public ControllerFamily (Main main, ViewPack viewPack)
		{
			// instance of the main
			_main = main;
			
			// set the gameobject at viewpack
			viewPack.MainGO = _main.gameObject;
			
			// create Game Model
			GameProgress.Player1Progress.LastWon = false;
			// Per-level reset for player 1: LastWon, InTrash and HoldedFood start fresh, but
			// CustomersDone is left alone so it keeps growing across levels. Clear runs before the
			// three Adds so each food type is entered once, marked as not held.
			GameProgress.Player1Progress.InTrash.Clear();
			GameProgress.Player1Progress.HoldedFood.Clear();
			GameProgress.Player1Progress.HoldedFood.Add(FoodType.Food1, false);
			GameProgress.Player1Progress.HoldedFood.Add(FoodType.Food2, false);
			GameProgress.Player1Progress.HoldedFood.Add(FoodType.Food3, false);
			
			// Same reset for player 2, so both players start the level with identical food
			// entries.
			GameProgress.Player2Progress.LastWon = false;
			GameProgress.Player2Progress.InTrash.Clear();
			GameProgress.Player2Progress.HoldedFood.Clear();
			GameProgress.Player2Progress.HoldedFood.Add(FoodType.Food1, false);
			GameProgress.Player2Progress.HoldedFood.Add(FoodType.Food2, false);
			GameProgress.Player2Progress.HoldedFood.Add(FoodType.Food3, false);
			
			// initialize touches manager
			InitTouchManager();
			
			// initialize view manager
			InitViewManager(viewPack);
			
			// initalize game manager
			InitGameManager();
			
			// delay the start
			_main.StartCoroutine(Utils.SetTimer(GameProgress.TimeDelayStartAction, GameProxy.GameNextCard));
		}
		
		private void InitTouchManager ()
		{
			GameStream.AddEventListener(GameStreamEvent.OnTouch, ETouchManager); // handles touches from players
			GameStream.AddEventListener(GameStreamEvent.OnTouchMainMenu, ETouchManager); // handles touches from lever
		}
		
		private void ETouchManager (BaseEvent e)
		{
			// Every event routed here must be a StreamEvent, since the as-cast gives null
			// otherwise and reading Data then throws; for touches Data is unboxed to Players.
			var data = (e as StreamEvent).Data;
			switch ((GameStreamEvent)e.Type)
			{
				// The two checks are independent: in normal play only the shout fires, during a
				// mystery box input is off and the box flag on so a touch counts only as a box
				// press, and both fire if input is reopened while a box is open.
				case GameStreamEvent.OnTouch:
					if(!_flagInputOff){
						GameProxy.OnShout( (Players)data );
						GameProgress.Sounds.PlaySound("Tap");
					}
					
					if( _flagMysteryBox ){
						GameProxy.OnMysteryBoxPress( (Players)data );
					}

					break;
				
				case GameStreamEvent.OnTouchMainMenu:
					// Not gated by either flag, so the lever reaches the PlayMakerFSM on the Main
					// object even after GameOver; that object must carry a PlayMakerFSM, or
					// GetComponent returns null and the call throws.
					_main.GetComponent<PlayMakerFSM>().Fsm.Event("LeverOff");
					break;
			}
		}
		
		private void InitViewManager (ViewPack viewPack)
		{
			ViewProxy.Init(viewPack);
			GameStream.AddEventListener(GameStreamEvent.GenerateNextCard, EViewMananger);
			GameStream.AddEventListener(GameStreamEvent.BlockInput, EViewMananger);
			GameStream.AddEventListener(GameStreamEvent.CardsReady, EViewMananger);
			GameStream.AddEventListener(GameStreamEvent.OnHandDone, EViewMananger);
			GameStream.AddEventListener(GameStreamEvent.MYSTERY_BOX, EViewMananger);
		}
		
		/// <summary>
		/// Paces the flow between cards; for GenerateNextCard and CardsReady, Data is a delay in
		/// seconds and must be a boxed float, because unboxing a boxed double or int throws
		/// InvalidCastException.
		/// </summary>
		private void EViewMananger (BaseEvent e)
		{
			var data = (e as StreamEvent).Data;
			switch ((GameStreamEvent)e.Type)
			{
				case GameStreamEvent.GenerateNextCard:
					ViewProxy.HideSuggestionMessages();
					// A delay of 2.5 schedules GameNextCard 2.5 seconds later, unless GameOver or
					// OnMysteryBox calls StopAllCoroutines first and cancels it.
					_main.StartCoroutine( Utils.SetTimer((float)data, GameProxy.GameNextCard) );
					break;
				
				case GameStreamEvent.BlockInput:
					// Data must be a boxed bool: true blocks shouts, false reopens them.
					_flagInputOff = (bool)data;
					break;
				
				case GameStreamEvent.CardsReady:
					// Input opens at once, while the cards go down only after the given delay.
					_flagInputOff = false;
					_main.StartCoroutine( Utils.SetTimer((float)data, ViewProxy.CardsDown) );
					break;
				
				case GameStreamEvent.OnHandDone:
					GameProxy.OnHandDone((Players)data);
					break;
				
				case GameStreamEvent.MYSTERY_BOX:
					GameProxy.SetMysteriesBox( (MysteryBoxPack) data );
					// The box closes through StopMysteryBox after a fixed 8 seconds, unless a
					// later StopAllCoroutines cancels this timer first.
					_main.StartCoroutine( Utils.SetTimer( 8f, GameProxy.StopMysteryBox ) );
					break;
			}
		}
		
		private void InitGameManager ()
		{
			GameProxy.Init(_main); // creates the new boards instances
			GameStream.AddEventListener(GameStreamEvent.CreateCard, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.MESSAGE, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.MESSAGE_WARNING, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.FOOD_CHECK, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.TRASH, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.FromTrash, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.RAT, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.GameOver, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.HAND, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.OnMysteryBox, EGameManager);
			GameStream.AddEventListener(GameStreamEvent.OnMysteryBoxDone, EGameManager);
		}
		
		/// <summary>
		/// Forwards game results to ViewProxy, adds the success and wrong sounds, and owns the flag
		/// changes that halt play: the game ending and the start and end of a mystery box.
		/// </summary>
		private void EGameManager (BaseEvent e)
		{
			var data = (e as StreamEvent).Data;
			
			switch ((GameStreamEvent)e.Type)
			{
				case GameStreamEvent.CreateCard:
					// Earlier messages are hidden before the new card is built.
					ViewProxy.HideMessages();
					ViewProxy.BuildCard( (GeneratedCard) data );
					break;
				
				case GameStreamEvent.MESSAGE:
					ViewProxy.ShowMessage( (MessPack) data );
					break;
				
				case GameStreamEvent.MESSAGE_WARNING:
					ViewProxy.ShowMessageWarning( (Players) data );
					break;
				
				case GameStreamEvent.FOOD_CHECK:
					GameProgress.Sounds.PlaySound("Success");
					ViewProxy.ShowFoodChecks( (ChecksPack) data );
					break;
				
				case GameStreamEvent.TRASH:
					GameProgress.Sounds.PlaySound("Wrong");
					ViewProxy.ToTrash( (TrashPack) data );
					break;
					
				case GameStreamEvent.FromTrash:
					ViewProxy.ExtractByTrash( (Players) data );
					break;
				
				case GameStreamEvent.RAT:
					ViewProxy.OnRat( (RatPack) data );
					break;
					
				case GameStreamEvent.GameOver:
					// stop all coroutines
					_main.StopAllCoroutines();
					
					// turn off the inputs of the players
					_flagInputOff = true;
					
					// show who won
					if( (Players)data == Players.Player1 )
					{
						// The loaded scene's name must match a Common.Model.Customer member
						// exactly, since Enum.Parse throws ArgumentException otherwise; a scene
						// named X adds Customer.X to the winner's list.
						GameProgress.Player1Progress.CustomersDone.Add((Common.Model.Customer)System.Enum.Parse(typeof(Common.Model.Customer), Application.loadedLevelName));
						GameProgress.Player1Progress.LastWon = true;
					}
					else
					{
						// Any data other than Player1 ends up here, so it is credited to player 2.
						GameProgress.Player2Progress.CustomersDone.Add((Common.Model.Customer)System.Enum.Parse(typeof(Common.Model.Customer), Application.loadedLevelName));
						GameProgress.Player2Progress.LastWon = true;
					}
					// Both proxies are erased first, and the end-screen timer is started after
					// StopAllCoroutines, so it is the one timer left running.
					ViewProxy.Erase();
					GameProxy.Erase();
					// change screeen
					_main.StartCoroutine(Utils.SetTimer(GameProgress.TimeDelayEndLevel, LoadEndScreen));
					
					break;
					
				case GameStreamEvent.HAND:
					ViewProxy.OnHand((HandPackGameSend)data);
					break;
				
				case GameStreamEvent.OnMysteryBox:
					// turn off the inputs, since the game must stop
					// when a mystery box will be shown
					_main.StopAllCoroutines();
					// With both flags set, the next touch goes only to OnMysteryBoxPress, and
					// StopAllCoroutines has already dropped any pending next-card or cards-down
					// timer.
					_flagMysteryBox = true;
					_flagInputOff = true;

					ViewProxy.RetrieveMysteryBox();
					break;
				
				case GameStreamEvent.OnMysteryBoxDone:
					_flagMysteryBox = false;
					// Input stays off after the box; it comes back only through BlockInput or
					// CardsReady.
					_flagInputOff = true;
					// The cards go down after TimeDelayPlayerMysteryBoxSuccess seconds, with input
					// still off until then.
					_main.StartCoroutine( Utils.SetTimer( GameProgress.TimeDelayPlayerMysteryBoxSuccess, ViewProxy.CardsDown ) );
					break;
			}
		}
		
		private void LoadEndScreen ()
		{
			// Ends the level by loading the scene named EndScreen, which has to be in the build
			// for LoadLevel to find it.
			Application.LoadLevel("EndScreen");
		}
		
		// boilerplate
		public void Dispose ()
		{
			// Mirrors each AddEventListener call in the three init methods with the same event and
			// handler; a listener added there must also be removed here, or it keeps firing after
			// this controller is finished.
			GameStream.RemoveEventListener(GameStreamEvent.OnTouch, ETouchManager);
			GameStream.RemoveEventListener(GameStreamEvent.OnTouchMainMenu, ETouchManager);
			
			GameStream.RemoveEventListener(GameStreamEvent.GenerateNextCard, EViewMananger);
			GameStream.RemoveEventListener(GameStreamEvent.BlockInput, EViewMananger);
			GameStream.RemoveEventListener(GameStreamEvent.CardsReady, EViewMananger);
			
			GameStream.RemoveEventListener(GameStreamEvent.CreateCard, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.MESSAGE, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.MESSAGE_WARNING, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.FOOD_CHECK, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.TRASH, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.FromTrash, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.RAT, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.GameOver, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.HAND, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.OnHandDone, EViewMananger);
			GameStream.RemoveEventListener(GameStreamEvent.OnMysteryBox, EGameManager);
			GameStream.RemoveEventListener(GameStreamEvent.MYSTERY_BOX, EViewMananger);
			GameStream.RemoveEventListener(GameStreamEvent.OnMysteryBoxDone, EGameManager);
		}
	}
}
