/*
 * Lists the event types sent through the game's stream: lifecycle, input, card flow, messages,
 * trash, rats and special items. The uppercase names at the end are aliases of earlier members.
 */
using UnityEngine;
using Common.Model;

namespace Common.EventSystem.Streams {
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

		/// <summary>
		/// Aliases share the value of their target, so MESSAGE == ViewMessage is true, and ToString
		/// on such a value may print either name.
		/// </summary>
		MessToPlayer = ViewMessage, MESSAGE = ViewMessage,
		MESSAGE_WARNING = ViewWarning,
		CHECK_SUCCESS = SetCheckImages, FOOD_CHECK = SetCheckImages,
		TRASH = ToTrash, TO_TRASH = ToTrash,
		RAT = Rat,
		HAND = OnHand,
		MYSTERY_BOX = GetMysteryBox
	}
}
