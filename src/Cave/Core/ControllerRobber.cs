/*
 * Runs one two-player card game by connecting the shared GameStream event bus to the static
 * GameProxy and ViewProxy from Customer.Robber.Proxy. The constructor resets both players' round
 * state, initialises ViewProxy with the view pack and GameProxy with Main, registers three
 * handlers and then schedules the first card. Game-side events become ViewProxy calls, view-side
 * events become timed GameProxy or ViewProxy calls, and touches become shouts or mystery-box
 * presses depending on two flags. Every timer is a coroutine on Main, so StopAllCoroutines there
 * cancels any that are pending, and Dispose removes each handler from the stream.
 */
using System;
using Customer.Robber.Proxy;
using UnityEngine;
using Common;
using Common.Utils;
using Common.Model;
using Common.Pack;
using Common.EventSystem;
using Common.EventSystem.Streams;

namespace Cave.Core
{
	/// <summary>
	/// Keeps only two input flags and the Main reference itself; round state lives in the static
	/// GameProgress and in the proxies.
	/// </summary>
	public class ControllerRobber : IController
	{
		#region Property
		/// <summary>
		/// While true, shouts are ignored for normal play. BlockInput sets it to the sent value,
		/// CardsReady clears it, and the win and mystery-box events set it.
		/// </summary>
		private Boolean _flagInputOff = false;
		/// <summary>
		/// Set by OnMysteryBox and cleared by OnMysteryBoxDone; while true, each OnTouch is also
		/// sent as a mystery-box press, whatever _flagInputOff holds.
		/// </summary>
		private Boolean _flagMysteryBox = false;

		/// <summary>
		/// Hosts every timer coroutine this controller starts and holds the PlayMakerFSM used for
		/// the menu lever.
		/// </summary>
		private readonly Main _main;
		#endregion

		#region Constructor / Destructor
		/// <summary>
		/// MainGO is written into viewPack before ViewProxy.Init receives it, so the view side sees
		/// it already set.
		/// </summary>
		public ControllerRobber(Main main, ViewPack viewPack)
		{
			_main = main;

			//Vamos inicializar o objeto estatico com o MainGO
			viewPack.MainGO = _main.gameObject;

			// Player1's win flag and trash are cleared, and HoldedFood is emptied before the three
			// Adds so it ends with exactly those food keys, each false; CustomersDone is not
			// touched, so earlier wins are kept.
			Common.GameProgress.Player1Progress.LastWon = false;
			Common.GameProgress.Player1Progress.InTrash.Clear ();
			Common.GameProgress.Player1Progress.HoldedFood.Clear ();
			Common.GameProgress.Player1Progress.HoldedFood.Add (FoodType.Food1, false);
			Common.GameProgress.Player1Progress.HoldedFood.Add (FoodType.Food2, false);
			Common.GameProgress.Player1Progress.HoldedFood.Add (FoodType.Food3, false);

			// Same reset for Player2.
			Common.GameProgress.Player2Progress.LastWon = false;
			Common.GameProgress.Player2Progress.InTrash.Clear ();
			Common.GameProgress.Player2Progress.HoldedFood.Clear ();
			Common.GameProgress.Player2Progress.HoldedFood.Add (FoodType.Food1, false);
			Common.GameProgress.Player2Progress.HoldedFood.Add (FoodType.Food2, false);
			Common.GameProgress.Player2Progress.HoldedFood.Add (FoodType.Food3, false);

			// The listeners must be registered before the first card timer starts, or the first
			// CreateCard could arrive with no handler.
			InitTouchManager ();
			InitViewManager (viewPack);
			InitGameManager ();

			//começa o game
			_main.StartCoroutine(Utils.SetTimer (GameProgress.TimeDelayStartAction, GameProxy.GameNextCard));
		}
		#endregion

		#region Touch Manager
		/// <summary>
		/// Both touch events share one handler, which tells them apart by e.Type.
		/// </summary>
		private void InitTouchManager()
		{
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.OnTouch, ETouchManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.OnTouchMainMenu, ETouchManager);
		}

		/// <summary>
		/// For OnTouch, data is the touching player. The two checks are independent: with input
		/// open and no box, a touch is a shout plus the Tap sound; during a box round OnMysteryBox
		/// has closed input, so the touch counts only as a box press.
		/// </summary>
		private void ETouchManager(BaseEvent e)
		{
			var data = ((StreamEvent)e).Data;
			switch ((GameStreamEvent)e.Type)
			{
			case GameStreamEvent.OnTouch:
				if (!_flagInputOff) {
					
					GameProxy.OnShout ((Players)data);
					
					GameProgress.Sounds.PlaySound ("Tap");
				}
				if (_flagMysteryBox) {
					GameProxy.OnMysteryBoxPress ((Players)data);
				}
				break;
			case GameStreamEvent.OnTouchMainMenu:
				// Sends the LeverOff event to the PlayMakerFSM attached to Main's GameObject.
				_main.GetComponent<PlayMakerFSM> ().Fsm.Event ("LeverOff");
				break;
			}
		}
		#endregion

		#region View Manager
		/// <summary>
		/// ViewProxy is initialised with the view pack before any view-side listener is added.
		/// </summary>
		private void InitViewManager(ViewPack viewPack)
		{
			ViewProxy.Init(viewPack);

			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.GenerateNextCard, EViewMananger);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.BlockInput, EViewMananger);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.CardsReady, EViewMananger);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.OnHandDone, EViewMananger);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.MYSTERY_BOX, EViewMananger);
		}

		/// <summary>
		/// Payloads are unboxed by direct cast, so GenerateNextCard and CardsReady must carry a
		/// boxed float delay, BlockInput a boxed bool, and OnHandDone a Players value; any other
		/// boxed type throws InvalidCastException.
		/// </summary>
		private void EViewMananger(BaseEvent e)
		{
			var data = ((StreamEvent)e).Data;
			switch ((GameStreamEvent)e.Type)
			{
			case GameStreamEvent.GenerateNextCard:
				ViewProxy.HideSuggestionMessages();
				// data is the delay given to Utils.SetTimer before GameProxy.GameNextCard; a
				// StopAllCoroutines from GameOver or OnMysteryBox cancels this timer if it is
				// still pending.
				_main.StartCoroutine(Utils.SetTimer ((float)data, GameProxy.GameNextCard));
				break;
			case GameStreamEvent.BlockInput:
				// Takes whatever the sender passes, so this one event can both block and unblock
				// shouts.
				_flagInputOff = (Boolean)data;
				break;
			case GameStreamEvent.CardsReady:
				// Input reopens at once, so shouts are accepted during the delay before
				// ViewProxy.CardsDown.
				_flagInputOff = false;
				_main.StartCoroutine(Utils.SetTimer ((float)data, ViewProxy.CardsDown));
				break;
			case GameStreamEvent.OnHandDone:
				GameProxy.OnHandDone((Players)data);
				break;
			case GameStreamEvent.MYSTERY_BOX:
				GameProxy.SetMysteriesBox((MysteryBoxPack)data);
				// The box round gets a fixed delay of 8 before GameProxy.StopMysteryBox; if
				// OnMysteryBox is raised after this event, its StopAllCoroutines cancels this
				// timer too.
				_main.StartCoroutine(Utils.SetTimer (8f, GameProxy.StopMysteryBox));
				break;
			}
		}
		#endregion

		#region Game Manager
		/// <summary>
		/// GameProxy.Init receives Main before the game-side listeners are added.
		/// </summary>
		private void InitGameManager()
		{
			GameProxy.Init(_main);

			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.CreateCard, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.MESSAGE, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.ViewWarning, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.FOOD_CHECK, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.TO_TRASH, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.FromTrash, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.RAT, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.GameOver, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.HAND, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.OnMysteryBox, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.OnMysteryBoxDone, EGameManager);
		}

		/// <summary>
		/// Turns game-side events into ViewProxy calls, with the Success sound on FOOD_CHECK and
		/// Wrong on TO_TRASH; only GameOver and the two mystery-box events also change flags or
		/// timers.
		/// </summary>
		private void EGameManager(BaseEvent e)
		{
			var data = ((StreamEvent)e).Data;
			switch ((GameStreamEvent)e.Type)
			{
			case GameStreamEvent.CreateCard:
				// Any shown messages are hidden before each new card is built.
				ViewProxy.HideMessages();
				ViewProxy.BuildCard((GeneratedCard)data);
				break;
			case GameStreamEvent.MESSAGE:
				ViewProxy.ShowMessage((MessPack)data);
				break;
			case GameStreamEvent.ViewWarning:
				ViewProxy.ShowMessageWarning((Players)data);
				break;
			case GameStreamEvent.FOOD_CHECK:
				GameProgress.Sounds.PlaySound ("Success");
				ViewProxy.ShowFoodChecks((ChecksPack)data);
				break;
			case GameStreamEvent.TO_TRASH:
				GameProgress.Sounds.PlaySound ("Wrong");
				ViewProxy.ToTrash((TrashPack)data);
				break;
			case GameStreamEvent.FromTrash:
				ViewProxy.ExtractByTrash((Players)data);
				break;
			case GameStreamEvent.RAT:
				ViewProxy.OnRat((RatPack)data);
				break;
			case GameStreamEvent.GameOver:
				// Stopping coroutines first cancels every pending card, CardsDown or box timer;
				// the end-screen timer is started afterwards, so it survives.
				_main.StopAllCoroutines();
				_flagInputOff = true;
				// Any value other than Player1 credits Player2. The loaded scene name is parsed as
				// a Customer member name, case-sensitively, and Enum.Parse throws
				// ArgumentException if it matches none.
				if ((Players)data == Players.Player1) {
					GameProgress.Player1Progress.CustomersDone.Add ((Common.Model.Customer)Enum.Parse (typeof(Common.Model.Customer), Application.loadedLevelName));
					GameProgress.Player1Progress.LastWon = true;
				} else {
					GameProgress.Player2Progress.CustomersDone.Add ((Common.Model.Customer)Enum.Parse (typeof(Common.Model.Customer), Application.loadedLevelName));
					GameProgress.Player2Progress.LastWon = true;
				}
					
				ViewProxy.Erase();
				GameProxy.Erase();

				_main.StartCoroutine(Utils.SetTimer (GameProgress.TimeDelayEndLevel, LoadEndScreen));
				break;
			case GameStreamEvent.HAND:
				ViewProxy.OnHand((HandPackGameSend)data);
				break;
			case GameStreamEvent.OnMysteryBox:
				// Pending timers such as a scheduled GameNextCard or CardsDown are cancelled, then
				// touches switch to box presses only, since _flagInputOff now suppresses shouts.
				_main.StopAllCoroutines();
				_flagMysteryBox = true;
				_flagInputOff = true;
				ViewProxy.RetrieveMysteryBox();
				break;
			case GameStreamEvent.OnMysteryBoxDone:
				_flagMysteryBox = false;
				// Input stays blocked after the box round until CardsReady clears it.
				_flagInputOff = true;
				// data is a boxed float delay before ViewProxy.CardsDown, as in CardsReady.
				_main.StartCoroutine(Utils.SetTimer ((float)data, ViewProxy.CardsDown));
				break;
			}
		}

		/// <summary>
		/// Called by the GameOver timer; replaces the current scene with the one named EndScreen.
		/// </summary>
		private void LoadEndScreen()
		{
			Application.LoadLevel("EndScreen");
		}
		#endregion

		#region Destructor
		/// <summary>
		/// Removes each of the 18 listeners added by the three Init methods, so the static
		/// GameStream stops calling this instance; timers already started on Main are not stopped
		/// here.
		/// </summary>
		public void Dispose()
		{
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.OnTouch, ETouchManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.OnTouchMainMenu, ETouchManager);

			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.GenerateNextCard, EViewMananger);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.BlockInput, EViewMananger);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.CardsReady, EViewMananger);

			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.CreateCard, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.MESSAGE, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.ViewWarning, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.FOOD_CHECK, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.TO_TRASH, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.FromTrash, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.RAT, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.GameOver, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.HAND, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.OnHandDone, EViewMananger);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.OnMysteryBox, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.MYSTERY_BOX, EViewMananger);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.OnMysteryBoxDone, EGameManager);
		}
		#endregion
	}
}
