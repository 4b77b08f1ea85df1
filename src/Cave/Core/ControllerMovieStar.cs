/*
 * Runs one two-player match scene by connecting the shared GameStream event bus to the game and
 * view proxies. The constructor resets both players' per-round progress and registers three groups
 * of listeners. It then schedules the first card after GameProgress.TimeDelayStartAction seconds.
 * Touches pass through the input and mystery-box flags before reaching GameProxy, and game events
 * are forwarded to ViewProxy for display and sound. View events send timing back into GameProxy.
 * On GameOver the winner is recorded and the end screen loads after a delay, and Dispose removes
 * every listener the Init methods added.
 */
using Common;
using Common.EventSystem;
using Common.EventSystem.Streams;
using Common.Model;
using Common.Pack;
using Common.Utils;
using System;
using UnityEngine;
using Customer.MovieStar.Proxy;

namespace Cave.Core
{   
	/// <summary>
	/// Decisions about cards, shouts and scoring are left to GameProxy; this class only gates input
	/// and schedules timed calls on the host component.
	/// </summary>
	public class ControllerMovieStar : IController
	{ 

		/// <summary>
		/// Host component: every delayed call runs as a coroutine on it, and StopAllCoroutines on
		/// it cancels them all at once.
		/// </summary>
		Main _main;  
		/// <summary>
		/// When true, OnTouch shouts are dropped. BlockInput sets it from its payload and
		/// CardsReady clears it; GameOver, OnMysteryBox and OnMysteryBoxDone all set it.
		/// </summary>
		bool _flagInputOff;
		/// <summary>
		/// True from OnMysteryBox until OnMysteryBoxDone; while set, touches are also routed to
		/// OnMysteryBoxPress.
		/// </summary>
		bool _flagMysteryBox;
		
		
		/// <summary>
		/// MainGO must be set before InitViewManager hands viewPack to ViewProxy.Init. Listeners
		/// must be registered before the start timer fires, so the first card's events are caught.
		/// </summary>
		public ControllerMovieStar (Main main,ViewPack viewPack)
		{
			_flagInputOff = false;
			this._main = main;
			
			//Set GameObject
			viewPack.MainGO = _main.gameObject;
			
			//Set player values
			GameProgress.Player1Progress.LastWon = false;
			// GameProgress outlives this controller, so leftover trash and held food from an
			// earlier round are emptied here.
			GameProgress.Player1Progress.InTrash.Clear ();
			GameProgress.Player1Progress.HoldedFood.Clear ();
			// Each food key is added exactly once after Clear; adding again without clearing
			// would throw on a duplicate key.
			GameProgress.Player1Progress.HoldedFood.Add (FoodType.Food1, false);
			GameProgress.Player1Progress.HoldedFood.Add (FoodType.Food2, false);
			GameProgress.Player1Progress.HoldedFood.Add (FoodType.Food3, false);
			
			GameProgress.Player2Progress.LastWon = false;
			GameProgress.Player2Progress.InTrash.Clear ();
			GameProgress.Player2Progress.HoldedFood.Clear ();
			GameProgress.Player2Progress.HoldedFood.Add (FoodType.Food1, false);
			GameProgress.Player2Progress.HoldedFood.Add (FoodType.Food2, false);
			GameProgress.Player2Progress.HoldedFood.Add (FoodType.Food3, false);
			
			
			InitTouchManager ();
			InitViewManager (viewPack);
			InitGameManager ();
			
			// Starts play: after TimeDelayStartAction seconds GameNextCard runs, unless a GameOver
			// or OnMysteryBox arrives first and cancels the timer.
			_main.StartCoroutine (
				Utils.SetTimer (GameProgress.TimeDelayStartAction, GameProxy.GameNextCard));
			
		}
		
		
		//TOUCH MANAGER
		void InitTouchManager ()
		{
			
			GameStream.AddEventListener (GameStreamEvent.OnTouch, ETouchManager);
			GameStream.AddEventListener (GameStreamEvent.OnTouchMainMenu, ETouchManager);			
			
		}
		
		void ETouchManager (BaseEvent e)
		{
		
			 
			// Every event of these types must be a StreamEvent; any other BaseEvent makes the cast
			// yield null and reading Data throws.
			var data = (e as StreamEvent).Data;
			
			switch ((GameStreamEvent)e.Type)
			{
				case GameStreamEvent.OnTouch:
				
					// The input and mystery-box checks are independent: with input open and a box
					// active, one touch both shouts and presses.
					if (!_flagInputOff)
					{
					 	GameProxy.OnShout((Players)data);
					 	GameProgress.Sounds.PlaySound("Tap");
					 }
					 
					 // OnMysteryBox also closes input, so during a box a touch reaches only
					 // OnMysteryBoxPress until BlockInput or CardsReady reopens input.
					 if(_flagMysteryBox)
					 	GameProxy.OnMysteryBoxPress((Players)data);
					
					break;
				
				
				case GameStreamEvent.OnTouchMainMenu:
					
					// Requires a PlayMakerFSM on the same GameObject as _main; GetComponent
					// returns null otherwise and this line throws.
					_main.GetComponent<PlayMakerFSM> ().Fsm.Event ("LeverOff");
					
					break;
			}
		
		
		}//END Event
		
		
		
		
		 //VIEW MANAGER
		void InitViewManager (ViewPack viewPack)
		{

			// ViewProxy is initialised before its listeners are added, so no view event can reach
			// an uninitialised proxy.
			ViewProxy.Init (viewPack);
			
			GameStream.AddEventListener (GameStreamEvent.BlockInput, EViewMananger);
			GameStream.AddEventListener (GameStreamEvent.GenerateNextCard, EViewMananger);
			GameStream.AddEventListener (GameStreamEvent.CardsReady, EViewMananger);
			GameStream.AddEventListener (GameStreamEvent.OnHandDone, EViewMananger);
			GameStream.AddEventListener (GameStreamEvent.GetMysteryBox, EViewMananger);
			
	
		}
		
		void EViewMananger (BaseEvent e)
		{
			
			 
			var data = (e as StreamEvent).Data;
			
			switch ((GameStreamEvent)e.Type)
			{
				
				case GameStreamEvent.GenerateNextCard:
					ViewProxy.HideSuggestionMessages ();
					
			
				    // Data must be a boxed float, because a boxed double or int fails this
				    // unboxing cast. For example, 1.5f asks for the next card 1.5 seconds later.
				    _main.StartCoroutine (
						Utils.SetTimer ((float)data, GameProxy.GameNextCard));
				
					break;
				
				case GameStreamEvent.BlockInput:
					
					// The payload decides the state, so one event type both blocks and releases
					// shouts.
					_flagInputOff = (bool)data;
					
					break;
				
				
				case GameStreamEvent.CardsReady:
					
					// The cards are on the table, so shouts are accepted again; the cards are
					// turned down after the payload's delay in seconds.
					_flagInputOff = false;
							
					_main.StartCoroutine (
						Utils.SetTimer ((float)data, ViewProxy.CardsDown));
					break;
				
				
				
				case GameStreamEvent.OnHandDone:
					
					GameProxy.OnHandDone((Players)data);
					
					break;
					
				case GameStreamEvent.GetMysteryBox:
				
					GameProxy.SetMysteriesBox((MysteryBoxPack)data);
							
					// The box is stopped 8 seconds after it is set, whatever the players press,
					// unless StopAllCoroutines cancels this timer first.
					_main.StartCoroutine (
						Utils.SetTimer (8f, GameProxy.StopMysteryBox));
				
					break;
			}
		
		}//END Event
		
		
		
		
		//GAME MANAGER
		void InitGameManager ()
		{
			
			
			GameProxy.Init (_main);
			
			GameStream.AddEventListener (GameStreamEvent.CreateCard, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.ViewMessage, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.MESSAGE_WARNING, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.CHECK_SUCCESS, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.ToTrash, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.FromTrash, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.RAT, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.GameOver, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.HAND, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.OnMysteryBox, EGameManager);
			GameStream.AddEventListener (GameStreamEvent.OnMysteryBoxDone, EGameManager);
		}
		
		void EGameManager (BaseEvent e)
		{
			
			
			 
			var data = (e as StreamEvent).Data;
			
			switch ((GameStreamEvent)e.Type)
			{
				
				case GameStreamEvent.CreateCard:
					
					ViewProxy.HideMessages();
				 	ViewProxy.BuildCard((GeneratedCard)data);
				
					break;
				
				case GameStreamEvent.ViewMessage:
					
					ViewProxy.ShowMessage((MessPack)data);
					break;
				
				case GameStreamEvent.MESSAGE_WARNING:
					
					ViewProxy.ShowMessageWarning((Players)data);
					break;
				
				case GameStreamEvent.CHECK_SUCCESS:
					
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
				
				
				case GameStreamEvent.RAT:
					
					ViewProxy.OnRat((RatPack)data);
			 		break;
				
				
				
				case GameStreamEvent.GameOver:
				
					// Cancels every pending timer on _main, such as a queued GameNextCard or
					// CardsDown, so none fires after the proxies are erased below.
					_main.StopAllCoroutines();
					
					_flagInputOff = true;
					
					// Any payload other than Player1 credits Player 2.
					if((Players)data == Players.Player1)
					{
						// The loaded scene name must match a Common.Model.Customer member exactly.
						// Otherwise Enum.Parse throws ArgumentException and the rest of this case
						// is skipped.
						GameProgress.Player1Progress.CustomersDone.Add((Common.Model.Customer)System.Enum.Parse(typeof(Common.Model.Customer),Application.loadedLevelName));
						GameProgress.Player1Progress.LastWon  = true;
					}
					else
					{
						GameProgress.Player2Progress.CustomersDone.Add((Common.Model.Customer)System.Enum.Parse(typeof(Common.Model.Customer),Application.loadedLevelName));
						GameProgress.Player2Progress.LastWon  = true;
					}
					
					ViewProxy.Erase();
					GameProxy.Erase();
					
					
					// The end screen loads TimeDelayEndLevel seconds later; this is the only timer
					// this class starts after the StopAllCoroutines above.
					_main.StartCoroutine (
					Utils.SetTimer (GameProgress.TimeDelayEndLevel, LoadEndScreen));
					
			 		break;
					
				case GameStreamEvent.HAND:
				
					ViewProxy.OnHand((HandPackGameSend)data);
			 		break;
				
				
				case GameStreamEvent.OnMysteryBox:
					
					// Cancels pending card timers so play freezes while the box is out; no next
					// card is scheduled here.
					_main.StopAllCoroutines();
					_flagMysteryBox = true;
					_flagInputOff = true;
					ViewProxy.RetrieveMysteryBox();
			 		break;
					
					
				case GameStreamEvent.OnMysteryBoxDone:
					
					_flagMysteryBox = false;
					// Input stays off after the box is won; it is reopened when a later CardsReady
					// event arrives.
					_flagInputOff = true;
					
					// The cards are turned down after the payload's delay, which again must be a
					// boxed float.
					_main.StartCoroutine (
						Utils.SetTimer ((float)data, ViewProxy.CardsDown));
					
			 		break;
			}
		
		}//END Event


		void LoadEndScreen ()
		{
			// Loads the scene by name, so a scene called "EndScreen" must be in the build's scene
			// list.
			Application.LoadLevel ("EndScreen");
		}

		/// <summary>
		/// Each registration made by the three Init methods has a matching removal here. Calling
		/// this detaches every handler from GameStream, but it does not stop coroutines already
		/// running on _main.
		/// </summary>
		public void Dispose ()
		{
			GameStream.RemoveEventListener (GameStreamEvent.OnTouch, ETouchManager);
			GameStream.RemoveEventListener (GameStreamEvent.OnTouchMainMenu, ETouchManager);			
			GameStream.RemoveEventListener (GameStreamEvent.BlockInput, EViewMananger);
			GameStream.RemoveEventListener (GameStreamEvent.GenerateNextCard, EViewMananger);
			GameStream.RemoveEventListener (GameStreamEvent.CardsReady, EViewMananger);
			GameStream.RemoveEventListener (GameStreamEvent.CreateCard, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.ViewMessage, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.MESSAGE_WARNING, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.CHECK_SUCCESS, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.ToTrash, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.FromTrash, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.RAT, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.GameOver, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.HAND, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.OnHandDone, EViewMananger);
			GameStream.RemoveEventListener (GameStreamEvent.OnMysteryBox, EGameManager);
			GameStream.RemoveEventListener (GameStreamEvent.GetMysteryBox, EViewMananger);
			GameStream.RemoveEventListener (GameStreamEvent.OnMysteryBoxDone, EGameManager);

		}

	}//END Class
	
	
}//END Namespace
