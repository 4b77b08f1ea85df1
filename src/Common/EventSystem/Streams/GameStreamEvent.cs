using UnityEngine;
using Common.Model;

namespace Common.EventSystem.Streams {
	/// <summary>
	/// Event types for the game stream; BaseEvent takes the type as an object, so listeners must
	/// match these enum values exactly.
	/// </summary>
	public enum GameStreamEvent {
		GameShutdown,
		GameUpdate,
		GameDrawGui,
		OnTouch,
		OnTouchMainMenu,
		CreateCard,
		GenerateNextCard,
		BlockInput,
		CardsReady,
		ViewMessage,
		ViewWarning,
		SetCheckImages,
		ToTrash,
		FromTrash,
		Rat,
		GameOver,
		OnHand,
		OnHandDone,
		OnMysteryBox,
		GetMysteryBox,
		OnMysteryBoxDone,

		TOUCH_SHOUT = OnTouch, PlayerPulled = OnTouch, TOUCH_PLAYER = OnTouch, SHOUT = OnTouch,
		TOUCH_PULL = OnTouchMainMenu, PlayerReleased = OnTouchMainMenu, LEVER_PLAYER = OnTouchMainMenu, LEVER_OFF = OnTouchMainMenu,
		CARD_READY = CreateCard, GameNewCard = CreateCard, CREATED_CARD = CreateCard, GAME_NEXT_CARD = CreateCard, UpdateCurrentCard = CreateCard, NewCardGenerated = CreateCard,
		MESSAGE_HIDE = GenerateNextCard, GameChangeCard = GenerateNextCard, TIMEOUT_RESULT_FOOD = GenerateNextCard, DELAY_OUT_CARD = GenerateNextCard, GenerateNewCards = GenerateNextCard, ShowHideImageFade = GenerateNextCard,
		MESSAGE_SHOW = BlockInput, ChangeCardInputOff = BlockInput, CHANGE_INPUT = BlockInput, BLOCK_INPUT = BlockInput, ViewAction = BlockInput,
		CARDS_DOWN = CardsReady, ChangeCardDone = CardsReady, RESET_GAME = CardsReady, CARD_DOWN = CardsReady, CreateNewCardsDone = CardsReady,
		MESSAGE_BUILD = ViewMessage, GameSuggestionMessage = ViewMessage, MESSAGE = ViewMessage, MessToPlayer = ViewMessage, BlockKeyboard = ViewMessage,
		MESSAGE_WARNING = ViewWarning, GameSuggestionMessageWarning = ViewWarning, MESSAGE_SUCCESS_IN_TRASH = ViewWarning, PlayerFillProgress = ViewWarning, PlayerTrashWin = ViewWarning,
		CHECK_SUCCESS = SetCheckImages, GameFoodChecks = SetCheckImages, FOOD_CHECK = SetCheckImages, StartTimerFill = SetCheckImages, CheckProgress = SetCheckImages,
		CHECK_WRONG = ToTrash, GameFoodTrash = ToTrash, TRASH = ToTrash, TO_TRASH = ToTrash, TrashUpdated = ToTrash, AddedToPlayerTrash = ToTrash,
		GUY_BUSY = FromTrash, GameTrashExtract = FromTrash, EXTRACT = FromTrash, EXTRACT_BY_TRASH = FromTrash, TrashClear = FromTrash, ClearPlayerTrash = FromTrash,
		RAT = Rat, GameRat = Rat, TakedSomething = Rat, RatDropFood = Rat,
		RAT_DONE = GameOver, GameWin = GameOver, END_GAME = GameOver, LAST_WON = GameOver, DelayedCardGenerating = GameOver, FruitDropped = GameOver,
		HAND = OnHand, FoodHand = OnHand, AnimateRayMeleeBox = OnHand,
		HAND_READY = OnHandDone, CheckHandDone = OnHandDone, HAND_DONE = OnHandDone, CARD_OFF = OnHandDone, MoveChecksDone = OnHandDone,
		MYSTERY_BUSY = OnMysteryBox, RetrieveMysteryBox = OnMysteryBox, MYSTERY_BOX_PLAYER_LIST = OnMysteryBox, START_MYSTERY_BOX = OnMysteryBox, SendFlyTascToFly = OnMysteryBox, MysteryBoxAppeared = OnMysteryBox,
		MYSTERY_READY = GetMysteryBox, InitialMysteryBoxView = GetMysteryBox, MYSTERY_BOX = GetMysteryBox, MysteryBox = GetMysteryBox,
		MYSTERY_WON = OnMysteryBoxDone, DoneMysteryBox = OnMysteryBoxDone, MYSTERY_BOX_DONE = OnMysteryBoxDone, DELAY_OUT_MYSTERY_BOX = OnMysteryBoxDone, TopImageChange = OnMysteryBoxDone, ActivateGameTimer = OnMysteryBoxDone
	}
}
