/*
 * Drives the two-player card table visuals: it loads one card prefab from Resources and places a
 * copy in each player's area, then moves, shrinks, fades and destroys those cards as game outcomes
 * arrive, reporting progress through GameStream events. Every outcome handler acts on child 0 of a
 * player's area, so it expects the card placed by CreateCards to still be there. Fading goes
 * through SlowDie, which detaches sprites and drives their alpha from a tween on the shared
 * MainGO. _bonusTime and _handAction carry state from UpdateChecks and OnHand into the next
 * DownCard.
 */
using System;
using System.Collections.Generic;
using Common.EventSystem.Streams;
using static Common.GameProgress;
using Common.Model;
using Common.Pack;
using UnityEngine;
using System.Linq;

namespace Customer.Slob.Model.View {
	public class View {
        /// <summary>
        /// Copied into _bonusTime by UpdateChecks, so the next DownCard waits 0.8 + 1 = 1.8 instead
        /// of 0.8 before requesting a card.
        /// </summary>
        private const float TimeViewCardsDelay = 1f;
        /// <summary>
        /// Sent as the payload of CardsReady once both player cards exist.
        /// </summary>
        private const float TimeGenerateDelay = 1f;
        private readonly ViewPack _viewPack;
        /// <summary>
        /// Extra delay added once to the next GenerateNextCard; DownCard resets it to zero on every
        /// call, even when it skips the request.
        /// </summary>
        private float _bonusTime;
        /// <summary>
        /// True from the start of OnHand until its last tween completes.
        /// </summary>
        private bool _handAction;
        /// <summary>
        /// Maps a food type to the digit in the marker names "Check1" to "Check3" under each
        /// player's checks container; only these three types are mapped.
        /// </summary>
        private readonly Dictionary<FoodType, int> _checkers = new Dictionary<FoodType, int>() {
            {FoodType.Food1, 1},
            {FoodType.Food2, 2},
            {FoodType.Food3, 3},
        };

        public View(ViewPack viewPack)
        {
            _viewPack = viewPack;
        }

        /// <summary>
        /// Uses only the first DataFood entry; its value is the Resources path. The same template
        /// is instantiated for both players, so the two sides show identical cards, each named
        /// after the path.
        /// </summary>
        internal void CreateCards(GeneratedCard generatedCard) {
            var data = generatedCard.DataFood.ElementAt(0);
            var pathToCards = data.Value;
            var tplCard = Resources.Load(pathToCards) as GameObject;
            var plCard1 = UnityEngine.Object.Instantiate(tplCard) as GameObject;
            plCard1.name = pathToCards;
            // Assigning transform.parent keeps the world position, so the local position is set
            // afterwards to seat the card in its area.
            plCard1.transform.parent = _viewPack.Player1Area.transform;
            // BadFood cards (bad food, trap and trash) sit 20 units lower than other cards. Both
            // players get the same offset, so the two layouts match.
            plCard1.transform.localPosition = generatedCard.DataFood.ElementAt(0).Key == FoodType.BadFood ? new Vector3(0, -20, 0) : Vector3.zero;
            var plCard2 = UnityEngine.Object.Instantiate(tplCard) as GameObject;
            plCard2.name = pathToCards;
            plCard2.transform.parent = _viewPack.Player2Area.transform;
            // Only player 2's copy gets its local rotation reset.
            plCard2.transform.localEulerAngles = new Vector3(0, 0, 0);
            plCard2.transform.localPosition = generatedCard.DataFood.ElementAt(0).Key == FoodType.BadFood ? new Vector3(0, -20, 0) : Vector3.zero;
            GameStream.DispatchEvent(GameStreamEvent.CardsReady, TimeGenerateDelay);
        }

        /// <summary>
        /// Blocks input, then removes the top card of each area if one is left. Handlers such as
        /// ToTrash or UpdateChecks may already have reparented it, which is why each area is
        /// checked for children.
        /// </summary>
        internal void DownCard() {
            GameStream.DispatchEvent(GameStreamEvent.BlockInput, true);
            var player1Card = _viewPack.Player1Area.childCount > 0 ? _viewPack.Player1Area.GetChild(0) : null;
            var player2Card = _viewPack.Player2Area.childCount > 0 ? _viewPack.Player2Area.GetChild(0) : null;
            if (player1Card != null) {
                UnityEngine.Object.Destroy(player1Card.gameObject);
            }

            if (player2Card != null) {

                UnityEngine.Object.Destroy(player2Card.gameObject);
            }
            // While a steal is still being animated, no new cards are requested. OnHand clears
            // this flag and reports OnHandDone when it finishes.
            if (!_handAction) {
                // Example: right after UpdateChecks the delay is 0.8 + 1 = 1.8; otherwise it is
                // 0.8.
                GameStream.DispatchEvent(GameStreamEvent.GenerateNextCard, 0.8f + _bonusTime);
            }
            _bonusTime = 0;
        }

        /// <summary>
        /// Moves the player's current card into that player's trash area and stacks it by the
        /// updated trash count.
        /// </summary>
        internal void ToTrash(TrashPack trashPack) {
            Transform plCard = null;
            switch (trashPack.Player) {
                case Players.Player1:
                    plCard = _viewPack.Player1Area.GetChild(0);
                    plCard.parent = _viewPack.Player1TrashArea;
                    break;
                case Players.Player2:
                    plCard = _viewPack.Player2Area.GetChild(0);
                    plCard.parent = _viewPack.Player2TrashArea;
                    break;
            }

            // Example: count 1 gives y 0, count 2 gives -85, count 3 gives -170; any count above 3
            // gives -85 and that card is faded out and destroyed below.
            var shiftY = 85f;
            var pos = new Vector3(0,
                trashPack.UpdatedCount > 3
                    ? shiftY*-1
                    : ((trashPack.UpdatedCount - 1)*shiftY)*-1, 0);
            // Suffixes the count, so a card named "path" becomes "path_2" for the second trashed
            // card.
            plCard.name = plCard.name + "_" + trashPack.UpdatedCount;
            var toImgCardDie = 0.25f;
            // The card's BG child is detached and faded out over 0.25 s, leaving the card sprite
            // itself to move and shrink.
            SlowDie(plCard.FindChild("BG"), toImgCardDie);
            iTween.MoveTo(plCard.gameObject, iTween.Hash("position", pos, "time", toImgCardDie, "islocal", true));
            iTween.ScaleTo(plCard.gameObject,
                iTween.Hash("scale", new Vector3(0.3f, 0.3f, 0.3f), "time", toImgCardDie));
            // Alpha runs linearly from 1 to -1 over 0.25 s, so it crosses 0 halfway, at 0.125 s,
            // and the card is destroyed when the tween ends.
            if (trashPack.UpdatedCount > 3) {
                var sprite = plCard.GetComponent<SpriteRenderer>();
                var color = sprite.color;
                iTween.ValueTo(plCard.gameObject, iTween.Hash(
                    "from", 1,
                    "to", -1,
                    "time", toImgCardDie,
                    "easetype", iTween.EaseType.linear,
                    "onupdate", (Action<object>) (newVal => {
                        // Color is a struct captured by the lambda, so each update writes the
                        // changed copy back to sprite.color.
                        color.a = (float) newVal;
                        sprite.color = color;
                    }),
                    "oncomplete", (Action<object>) (x => { UnityEngine.Object.Destroy(plCard.gameObject); })
                    ));
            }
        }

        /// <summary>
        /// Flies the player's current card sideways and fades it together with everything in that
        /// player's trash area; player 1 goes to x -300, player 2 to x 300.
        /// </summary>
        internal void ExtractByTrash(Players player) {
            switch (player) {
                case Players.Player1:
                    AnimationUntrash(_viewPack.Player1TrashArea, _viewPack.Player1Area.GetChild(0), -300);
                    break;
                case Players.Player2:
                    AnimationUntrash(_viewPack.Player2TrashArea, _viewPack.Player2Area.GetChild(0), 300);
                    break;
            }
        }

        /// <summary>
        /// MoveTo with "x" and no "islocal" moves along world x; the card's BG child is faded
        /// first, then the card and all trash children are faded together.
        /// </summary>
        private void AnimationUntrash(Transform container, Transform trash, float toPos) {
            var toImgCardDie = 0.5f;
            SlowDie(trash.FindChild("BG"), toImgCardDie);
            iTween.MoveTo(trash.gameObject, iTween.Hash("x", toPos, "time", toImgCardDie, "easetype",
                iTween.EaseType.easeOutSine));
            // The children are copied into a list first because SlowDie unparents each one, which
            // would change the container while it is being enumerated.
            var trashes = container.Cast<Transform>().ToList();
            trashes.Add(trash);
            // After 0.5 s every item is destroyed, so the trash container ends empty.
            SlowDie(trashes, toImgCardDie);
            Sounds.PlaySound("UnTrash");
        }

        private void ClearContainer(Transform container) {
            var gos = container.Cast<Transform>().Select(child => child.gameObject).ToList();
            gos.ForEach(UnityEngine.Object.Destroy);
        }

        /// <summary>
        /// Moves the player's current card onto the marker for its food, shrinking it to 0.1 while
        /// it fades, then shows that marker at full opacity.
        /// </summary>
        internal void UpdateChecks(ChecksPack checksPack) {
            var show = new Color() {a = 1, b = 1, g = 1, r = 1};
            Transform myCheck = null;
            if (checksPack.Player == Players.Player1) {
                // The check marker name comes from the food type. For example, Food2 maps to 2,
                // which gives "Check2". Food types missing from _checkers throw a
                // KeyNotFoundException.
                myCheck = _viewPack.Player1Checks.transform.FindChild("Check" + _checkers[checksPack.Food]);
            } else {
                myCheck = _viewPack.Player2Checks.transform.FindChild("Check" + _checkers[checksPack.Food]);
            }
            
            Transform plCard = null;
            switch (checksPack.Player) {
                case Players.Player1:
                    plCard = _viewPack.Player1Area.GetChild(0);
                    // Parenting under the checks container puts the card in the same local space
                    // as the marker, so the marker's localPosition is a valid local target.
                    plCard.parent = _viewPack.Player1Checks.transform;
                    break;
                case Players.Player2:
                    plCard = _viewPack.Player2Area.GetChild(0);
                    plCard.parent = _viewPack.Player2Checks.transform;
                    break;
            }
            var toImgCardDie = 0.5f;
            SlowDie(plCard.FindChild("BG"), toImgCardDie);
            iTween.MoveTo(plCard.gameObject, iTween.Hash("position", myCheck.localPosition, "time", toImgCardDie, "islocal", true));
		    iTween.ScaleTo(plCard.gameObject,
                iTween.Hash("scale", new Vector3(0.1f, 0.1f, 0.1f), "time", toImgCardDie));
            var sprite = plCard.GetComponent<SpriteRenderer>();
            var color = sprite.color;
            iTween.ValueTo(plCard.gameObject, iTween.Hash(
                "from", 1,
                "to", -1,
                "time", toImgCardDie,
                "easetype", iTween.EaseType.linear,
                "onupdate", (Action<object>)(newVal => {
                    color.a = (float)newVal;
                    sprite.color = color;
                }),
                "oncomplete", (Action<object>)(x => {
                    UnityEngine.Object.Destroy(plCard.gameObject);
                    // The marker is revealed only when the 0.5 s fade completes, by setting its
                    // alpha to 1.
                    myCheck.GetComponent<SpriteRenderer>().color = show;
                })
            ));
            _bonusTime = TimeViewCardsDelay;
        }

        /// <summary>
        /// Wraps a single transform so it takes the list path.
        /// </summary>
        private void SlowDie(Transform sprite, float time) {
            var dels = new List<Transform>();
            dels.Add(sprite);
            SlowDie(dels, time);
        }

        /// <summary>
        /// Detaches each sprite so later moves or scaling of its old parent no longer carry it,
        /// then tweens alpha 1 to 0 on MainGO and destroys every item at the end. Each item needs a
        /// SpriteRenderer, since the update writes to every renderer.
        /// </summary>
        private void SlowDie(List<Transform> sprites, float time) {
            sprites.ForEach(child => child.parent = null);
            var spritesRenderers = sprites.Select(trans => trans.GetComponent<SpriteRenderer>()).ToList();
            // Starts from opaque white, so each faded sprite's original tint is replaced by white
            // for the whole fade.
            var color = new Color() {a = 1, b = 1, g = 1, r = 1};
            iTween.ValueTo(_viewPack.MainGO, iTween.Hash(
                "from", 1,
                "to", 0,
                "time", time,
                "easetype", iTween.EaseType.linear,
                "onupdate", (Action<object>) delegate(object newVal) {
                    color.a = (float) newVal;
                    spritesRenderers.ForEach(sprite => sprite.color = color);
                },
                "oncomplete", (Action<object>) (x => { sprites.ForEach(item => { UnityEngine.Object.Destroy(item.gameObject); }); })
                ));
        }

        /// <summary>
        /// Sends the player's current card at the opponent's marker for ratPack.Food. Player 1's
        /// card is always reparented under Player2Checks; player 2's is reparented under
        /// Player1Checks only when the food is not Empty.
        /// </summary>
        internal void OnRat(RatPack ratPack) {
            var hide = new Color() {a = 0, b = 1, g = 1, r = 1};
            Transform myCheck = null;
            if (ratPack.Food != FoodType.Empty) {
                if (ratPack.Player == Players.Player1) {
                    // The marker comes from the opposite player's checks container.
                    myCheck = _viewPack.Player2Checks.transform.FindChild("Check" + _checkers[ratPack.Food]);
                } else {
                    myCheck = _viewPack.Player1Checks.transform.FindChild("Check" + _checkers[ratPack.Food]);
                }
            }
            Transform plCard = null;
            switch (ratPack.Player) {
                case Players.Player1:
                    plCard = _viewPack.Player1Area.GetChild(0);
                    plCard.parent = _viewPack.Player2Checks.transform;
                    break;
                case Players.Player2:
                    plCard = _viewPack.Player2Area.GetChild(0);
                    if (ratPack.Food != FoodType.Empty) {
                        plCard.parent = _viewPack.Player1Checks.transform;
                    }
                    break;
            }
            var toImgCardDie = 0.5f;
            // With Empty food no marker was looked up, so the whole card fades and is destroyed
            // over 0.5 s and nothing else runs.
            if (myCheck == null) {
                SlowDie(plCard, toImgCardDie);
                return;
            }
            SlowDie(plCard.FindChild("BG"), toImgCardDie);
            if (ratPack.Food != FoodType.Empty) {
                iTween.MoveTo(plCard.gameObject, iTween.Hash("position", myCheck.localPosition, "time", toImgCardDie, "islocal", true));
            }
            // After scaling to 0.5 the Rat sound plays, the card shakes 30 degrees on z for 0.5 s,
            // then it is destroyed and the marker is hidden with alpha 0.
            iTween.ScaleTo(plCard.gameObject,
                iTween.Hash("scale", new Vector3(0.5f, 0.5f, 0.5f), "time", toImgCardDie, "oncomplete", (Action<object>)(x => {
                    Sounds.PlaySound("Rat");
                    iTween.ShakeRotation(plCard.gameObject, iTween.Hash("z", 30, "time", 0.5f, "oncomplete", (Action<object>)(y => {
                        UnityEngine.Object.Destroy(plCard.gameObject);
                        try {
                            myCheck.GetComponent<SpriteRenderer>().color = hide;
                        } catch (Exception) {
                            // ignored
                        }
                    })));
                })));
        }

        /// <summary>
        /// Animates a steal over 3 s: the card shrinks beside the opponent's marker for the stolen
        /// food for 2 s, then that marker flies in world space to the player's own marker for 1 s.
        /// At the end the card is destroyed, the taken marker is hidden and put back in place, the
        /// own marker is shown, and OnHandDone carries the player.
        /// </summary>
        internal void OnHand(HandPackGameSend handPackGameSend) {
            _handAction = true;
            Sounds.PlaySound("HandAction");
            var hide = new Color() { a = 0, b = 1, g = 1, r = 1 };
            var show = new Color() { a = 1, b = 1, g = 1, r = 1 };
            Transform checkToTake = null;
            Transform checkToPutt = null;
            if (handPackGameSend.Player == Players.Player1) {
                // Player 1 steals Player1TakeFromPlayer2 out of Player2Checks and receives it in
                // Player1Checks; player 2 uses the mirrored field and containers.
                checkToTake = _viewPack.Player2Checks.transform.FindChild("Check" + _checkers[handPackGameSend.HandPackage.Player1TakeFromPlayer2]);
                checkToPutt = _viewPack.Player1Checks.transform.FindChild("Check" + _checkers[handPackGameSend.HandPackage.Player1TakeFromPlayer2]);
            } else {
                checkToTake = _viewPack.Player1Checks.transform.FindChild("Check" + _checkers[handPackGameSend.HandPackage.Player2TakeFromPlayer1]);
                checkToPutt = _viewPack.Player2Checks.transform.FindChild("Check" + _checkers[handPackGameSend.HandPackage.Player2TakeFromPlayer1]);
            }
            Transform plCard = null;
            switch (handPackGameSend.Player) {
                case Players.Player1:
                    plCard = _viewPack.Player1Area.GetChild(0);
                    // The card becomes a child of the marker so that it rides along when the
                    // marker flies.
                    plCard.parent = checkToTake;
                    break;
                case Players.Player2:
                    plCard = _viewPack.Player2Area.GetChild(0);
                    plCard.parent = checkToTake;
                    break;
            }
            // Saved so the taken marker can snap back to its slot after its flight.
            var remCheckPos = checkToTake.localPosition;
            SlowDie(plCard.FindChild("BG"), 2);
            plCard.GetComponent<SpriteRenderer>().sortingLayerName = "Checks";
            plCard.GetComponent<SpriteRenderer>().sortingOrder = 1;
            // The target (-25, 25) is local to the marker, an offset from its centre.
            iTween.MoveTo(plCard.gameObject, iTween.Hash("position", new Vector3(-25f, 25f, 0f), "time", 2f, "islocal", true));
            iTween.ScaleTo(plCard.gameObject, iTween.Hash("scale", new Vector3(0.5f, 0.5f, 0.5f), "time", 2f, "oncomplete", (Action<object>)(x => {
                // World positions are used because the two markers sit under different containers.
                iTween.MoveTo(checkToTake.gameObject, iTween.Hash("position", checkToPutt.position, "time", 1f, "islocal", false, "oncomplete", (Action<object>)(y => {
                    UnityEngine.Object.Destroy(plCard.gameObject);
                    checkToTake.GetComponent<SpriteRenderer>().color = hide;
                    checkToPutt.GetComponent<SpriteRenderer>().color = show;
                    checkToTake.localPosition = remCheckPos;
                    _handAction = false;
                    GameStream.DispatchEvent(GameStreamEvent.OnHandDone, handPackGameSend.Player);
                })));
            })));
        }

        /// <summary>
        /// Reads the MysteryBox component from each player's current card and sends both in one
        /// pack; a card without that component yields null for its box.
        /// </summary>
        internal void GetMysteryBox() {
            GameStream.DispatchEvent(GameStreamEvent.GetMysteryBox, new MysteryBoxPack() {
                box1 = _viewPack.Player1Area.GetChild(0).GetComponent<MysteryBox>(),
                box2 = _viewPack.Player2Area.GetChild(0).GetComponent<MysteryBox>(),
            });
        }
	}
}
