using System;
using Customer.WarHero.Proxy;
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
	/// Routes stream events for this level between the shared game state, the level's GameProxy and
	/// ViewProxy, and its PlayMaker state machine. Every handler registered here is removed in
	/// Dispose, so a controller left undisposed keeps receiving events.
	/// </summary>
	public class ControllerWarHero : IController
	{
		#region Property
		/// <summary>
		/// While true, shouts are ignored for normal play. BLOCK_INPUT sets it to the sent value,
		/// CARD_DOWN clears it, and the win and mystery-box events set it.
		/// </summary>
		private Boolean _flagInputOff = false;
		/// <summary>
		/// While true, shouts are passed on as mystery-box presses even if normal input is off.
		/// </summary>
		private Boolean _flagMysteryBox = false;

		private readonly Main _main;
		#endregion

		#region Constructor / Destructor
		public ControllerWarHero(Main main, ViewPack viewPack)
		{
			_main = main;

			//Vamos inicializar o objeto estatico com o MainGO
			viewPack.MainGO = _main.gameObject;

			// Resets each player's per-level state before the proxies start. HoldedFood is cleared
			// and then refilled with the three food types set to false, so every level starts with
			// all three keys present and none held.
			Common.GameProgress.Player1Progress.LastWon = false;
			Common.GameProgress.Player1Progress.InTrash.Clear ();
			Common.GameProgress.Player1Progress.HoldedFood.Clear ();
			Common.GameProgress.Player1Progress.HoldedFood.Add (FoodType.Food1, false);
			Common.GameProgress.Player1Progress.HoldedFood.Add (FoodType.Food2, false);
			Common.GameProgress.Player1Progress.HoldedFood.Add (FoodType.Food3, false);

			Common.GameProgress.Player2Progress.LastWon = false;
			Common.GameProgress.Player2Progress.InTrash.Clear ();
			Common.GameProgress.Player2Progress.HoldedFood.Clear ();
			Common.GameProgress.Player2Progress.HoldedFood.Add (FoodType.Food1, false);
			Common.GameProgress.Player2Progress.HoldedFood.Add (FoodType.Food2, false);
			Common.GameProgress.Player2Progress.HoldedFood.Add (FoodType.Food3, false);

			// The listeners must be registered before the first card timer starts, or the first
			// GAME_NEXT_CARD could arrive with no handler.
			InitTouchManager ();
			InitViewManager (viewPack);
			InitGameManager ();

			//começa o game
			_main.StartCoroutine(Utils.SetTimer (GameProgress.TimeDelayStartAction, GameProxy.GameNextCard));
		}
		#endregion

		#region Touch Manager
		private void InitTouchManager()
		{
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.SHOUT, ETouchManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.LEVER_OFF, ETouchManager);
		}

		/// <summary>
		/// Handles player input. A shout can count both as a normal shout and as a mystery-box
		/// press when both flags allow it.
		/// </summary>
		private void ETouchManager(BaseEvent e)
		{
			var data = ((StreamEvent)e).Data;
			switch ((GameStreamEvent)e.Type)
			{
			case GameStreamEvent.SHOUT:
				if (!_flagInputOff) {
					
					GameProxy.OnShout ((Players)data);
					
					GameProgress.Sounds.PlaySound ("Tap");
				}
				if (_flagMysteryBox) {
					GameProxy.OnMysteryBoxPress ((Players)data);
				}
				break;
			case GameStreamEvent.LEVER_OFF:
				// Expects a PlayMakerFSM on the Main object. Without one, GetComponent returns
				// null and this line throws.
				_main.GetComponent<PlayMakerFSM> ().Fsm.Event ("LeverOff");
				break;
			}
		}
		#endregion

		#region View Manager
		private void InitViewManager(ViewPack viewPack)
		{
			ViewProxy.Init(viewPack);

			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.DELAY_OUT_CARD, EViewMananger);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.BLOCK_INPUT, EViewMananger);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.CARD_DOWN, EViewMananger);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.CARD_OFF, EViewMananger);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.MYSTERY_BOX, EViewMananger);
		}

		/// <summary>
		/// Handles timing and view events. The delays come as float payloads and drive coroutines
		/// on Main.
		/// </summary>
		private void EViewMananger(BaseEvent e)
		{
			var data = ((StreamEvent)e).Data;
			switch ((GameStreamEvent)e.Type)
			{
			case GameStreamEvent.DELAY_OUT_CARD:
				ViewProxy.HideSuggestionMessages();
				// Schedules the next card after the delay sent with the event. StopAllCoroutines
				// in the win and mystery-box handlers cancels this timer if it is still pending.
				_main.StartCoroutine(Utils.SetTimer ((float)data, GameProxy.GameNextCard));
				break;
			case GameStreamEvent.BLOCK_INPUT:
				_flagInputOff = (Boolean)data;
				break;
			case GameStreamEvent.CARD_DOWN:
				// Input opens again as soon as cards are scheduled to go down, before the delay
				// runs out.
				_flagInputOff = false;
				_main.StartCoroutine(Utils.SetTimer ((float)data, ViewProxy.CardsDown));
				break;
			case GameStreamEvent.CARD_OFF:
				GameProxy.OnHandDone((Players)data);
				break;
			case GameStreamEvent.MYSTERY_BOX:
				GameProxy.SetMysteriesBox((MysteryBoxPack)data);
				// The mystery-box round is fixed at 8 seconds, after which StopMysteryBox ends it.
				_main.StartCoroutine(Utils.SetTimer (8f, GameProxy.StopMysteryBox));
				break;
			}
		}
		#endregion

		#region Game Manager
		private void InitGameManager()
		{
			GameProxy.Init(_main);

			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.GAME_NEXT_CARD, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.MESSAGE, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.MESSAGE_SUCCESS_IN_TRASH, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.FOOD_CHECK, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.TO_TRASH, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.EXTRACT_BY_TRASH, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.RAT, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.LAST_WON, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.HAND, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.START_MYSTERY_BOX, EGameManager);
			GameStream.AddEventListener((GameStreamEvent)GameStreamEvent.DELAY_OUT_MYSTERY_BOX, EGameManager);
		}

		/// <summary>
		/// Handles game-logic events and forwards most of them to the view, playing sound cues for
		/// successes and trash.
		/// </summary>
		private void EGameManager(BaseEvent e)
		{
			var data = ((StreamEvent)e).Data;
			switch ((GameStreamEvent)e.Type)
			{
			case GameStreamEvent.GAME_NEXT_CARD:
				ViewProxy.HideMessages();
				ViewProxy.BuildCard((GeneratedCard)data);
				break;
			case GameStreamEvent.MESSAGE:
				ViewProxy.ShowMessage((MessPack)data);
				break;
			case GameStreamEvent.MESSAGE_SUCCESS_IN_TRASH:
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
			case GameStreamEvent.EXTRACT_BY_TRASH:
				ViewProxy.ExtractByTrash((Players)data);
				break;
			case GameStreamEvent.RAT:
				ViewProxy.OnRat((RatPack)data);
				break;
			case GameStreamEvent.LAST_WON:
				// Cancels pending card and mystery-box timers so none fire after the level ends.
				// Input is then closed for good.
				_main.StopAllCoroutines();
				_flagInputOff = true;
				if ((Players)data == Players.Player1) {
					// Records the won customer by parsing the loaded scene name as a Customer enum
					// value. Enum.Parse throws if the scene name matches no value, so each level
					// scene must be named after its customer.
					GameProgress.Player1Progress.CustomersDone.Add ((Common.Model.Customer)Enum.Parse (typeof(Common.Model.Customer), Application.loadedLevelName));
					GameProgress.Player1Progress.LastWon = true;
				} else {
					GameProgress.Player2Progress.CustomersDone.Add ((Common.Model.Customer)Enum.Parse (typeof(Common.Model.Customer), Application.loadedLevelName));
					GameProgress.Player2Progress.LastWon = true;
				}
					
				ViewProxy.Erase();
				GameProxy.Erase();

				// Started after StopAllCoroutines, so this end-screen timer is the only one left
				// running.
				_main.StartCoroutine(Utils.SetTimer (GameProgress.TimeDelayEndLevel, LoadEndScreen));
				break;
			case GameStreamEvent.HAND:
				ViewProxy.OnHand((HandPackGameSend)data);
				break;
			case GameStreamEvent.START_MYSTERY_BOX:
				// Stops the card timers so no new card is dealt during the box round. Normal
				// shouts are blocked and only box presses count.
				_main.StopAllCoroutines();
				_flagMysteryBox = true;
				_flagInputOff = true;
				ViewProxy.RetrieveMysteryBox();
				break;
			case GameStreamEvent.DELAY_OUT_MYSTERY_BOX:
				_flagMysteryBox = false;
				// Input stays blocked after the box round until CARD_DOWN clears it.
				_flagInputOff = true;
				_main.StartCoroutine(Utils.SetTimer ((float)data, ViewProxy.CardsDown));
				break;
			}
		}

		private void LoadEndScreen()
		{
			Application.LoadLevel("EndScreen");
		}
		#endregion

		#region Destructor
		/// <summary>
		/// Removes every listener added in the Init methods. It must mirror them, because any
		/// handler left here still receives later stream events.
		/// </summary>
		public void Dispose()
		{
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.SHOUT, ETouchManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.LEVER_OFF, ETouchManager);

			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.DELAY_OUT_CARD, EViewMananger);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.BLOCK_INPUT, EViewMananger);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.CARD_DOWN, EViewMananger);

			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.GAME_NEXT_CARD, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.MESSAGE, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.MESSAGE_SUCCESS_IN_TRASH, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.FOOD_CHECK, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.TO_TRASH, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.EXTRACT_BY_TRASH, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.RAT, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.LAST_WON, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.HAND, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.CARD_OFF, EViewMananger);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.START_MYSTERY_BOX, EGameManager);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.MYSTERY_BOX, EViewMananger);
			GameStream.RemoveEventListener((GameStreamEvent)GameStreamEvent.DELAY_OUT_MYSTERY_BOX, EGameManager);
		}
		#endregion
	}
}
