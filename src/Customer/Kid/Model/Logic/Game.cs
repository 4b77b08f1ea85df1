/*
 * Runs the rules of a two-player food round and reports every outcome as GameStream events rather
 * than by returning values. GenerateCard deals a card and clears both press flags. OnPlayerPress
 * then applies the first press per player to the shared Player1Progress and Player2Progress state,
 * and a second press by the same player is ignored. A mystery-box card sends presses down a
 * separate path: SetMysteriesBox, then OnPlayerPressMysteryBox for each tap, then StopMysteryBox.
 * StopMysteryBox swaps in a reward card and, after a timer, replays the winner's press through
 * OnPlayerPress.
 */
using System.Linq;
using Common.EventSystem.Streams;
using static Common.GameProgress;
using Common.Model;
using Common.Pack;
using Common.Utils;
using UnityEngine;

namespace Customer.Kid.Model.Logic
{
    /// <summary>
    /// Core rules for one two-player round. Each card accepts one press per player, and only the
    /// first presser's action changes progress. A later press by the other player only gets the
    /// TooLate message.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Holds the card dealt by GenerateCard, or the reward card set by StopMysteryBox. Every
        /// press reads the first entry of its DataFood to decide the kind of card, so a card must
        /// hold at least one entry or ElementAt(0) throws.
        /// </summary>
        GeneratedCard _currentCard;
        /// <summary>
        /// Press flags for the current card. Each one blocks a repeat by its own player and tells
        /// the other player's branch whether it came second.
        /// </summary>
        bool _player1Press;
        bool _player2Press;

        /// <summary>
        /// Set only by SetMysteriesBox. Touching or stopping the boxes before that call hits a null
        /// field.
        /// </summary>
        MysteryBox _mysteryBoxPlayer1;
        MysteryBox _mysteryBoxPlayer2;

        /// <summary>
        /// Used only to run the delayed mystery-box replay as a coroutine, since this class is not
        /// itself a MonoBehaviour.
        /// </summary>
        readonly MonoBehaviour _monoBehaviour;

        /// <summary>
        /// Result of CheckWin. WinTrashOn means every food slot is held while the trash is still
        /// not empty.
        /// </summary>
        private enum WinType
        {
            Win,
            WinTrashOn,
            Lose
        }


        /// <summary>
        /// Resets the card generator, so a new Game starts its card sequence fresh.
        /// </summary>
        internal Game(MonoBehaviour mono)
        {
            _monoBehaviour = mono;
            CardGenerator.Reset();
        }

        /// <summary>
        /// Must be called before each round of presses. It replaces the card and re-arms both press
        /// flags.
        /// </summary>
        internal void GenerateCard()
        {
            _currentCard = CardGenerator.Generate();

            _player1Press = false;
            _player2Press = false;

            // CreateCard goes out before the rat or trash notices, so listeners see the card
            // before the messages about it.
            GameStream.DispatchEvent(GameStreamEvent.CreateCard, _currentCard);


            // A rat card is announced to both players, because either one can press it to rob the
            // other.
            if (_currentCard.DataFood.ElementAt(0).Key == FoodType.Rat)
            {
                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.RatAppears, Player = Players.Player1});
                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.RatAppears, Player = Players.Player2});
            }

            if (_currentCard.TrashCard)
            {
                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.TrashAppears, Player = Players.Player1});
                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.TrashAppears, Player = Players.Player2});
            }
        }

        /// <summary>
        /// Turns one player's press into state changes and messages. The card kind picks the
        /// branch, checked in this order: mystery box, needed good food, trash card, rat, and
        /// anything else goes to the trash pile.
        /// </summary>
        internal void OnPlayerPress(Players pType)
        {
            // Returns before any press flag is set. Repeated presses therefore dispatch
            // OnMysteryBox again, and the flags stay clear for the delayed replay from
            // StopMysteryBox.
            if (_currentCard.DataFood.ElementAt(0).Key == FoodType.MysteryBox)
            {
                GameStream.DispatchEvent(GameStreamEvent.OnMysteryBox, null);
                return;
            }

            // Stays Empty unless the needed-food branch picks a slot.
            FoodType newHeldedFood = FoodType.Empty;

            var neededFood = false;

            // The Player2 case mirrors this one with the roles swapped.
            switch (pType)
            {
                case Players.Player1:

                    // Each player may press only once per card, so a second press is ignored
                    // without any message.
                    if (_player1Press) return;
                    _player1Press = true;

                    // Good food counts as needed only while at least one of the three slots is
                    // still empty. A full hand makes good food fall through to the trash path
                    // below.
                    neededFood = _currentCard.GoodFood;

                    if (Player1Progress.HoldedFood[FoodType.Food1] && Player1Progress.HoldedFood[FoodType.Food2] &&
                        Player1Progress.HoldedFood[FoodType.Food3])
                    {
                        neededFood = false;
                    }

                    if (neededFood)
                    {
                        // Only the first presser gains the food. If the other player already
                        // pressed, this player just gets TooLate.
                        if (!_player2Press)
                        {
                            // Checks run in order and the last missing slot wins. Holding nothing
                            // gives Food3 first; holding only Food3 gives Food2; holding Food3
                            // and Food2 gives Food1.
                            if (!Player1Progress.HoldedFood[FoodType.Food1]) newHeldedFood = FoodType.Food1;
                            if (!Player1Progress.HoldedFood[FoodType.Food2]) newHeldedFood = FoodType.Food2;
                            if (!Player1Progress.HoldedFood[FoodType.Food3]) newHeldedFood = FoodType.Food3;

                            // The all-held check above ensures at least one slot is missing here,
                            // so newHeldedFood is never Empty at this point.
                            Player1Progress.HoldedFood[newHeldedFood] = true;

                            GameStream.DispatchEvent(GameStreamEvent.SetCheckImages, new ChecksPack {Food = newHeldedFood, Player = Players.Player1});

                            // Lose here only means a slot is still empty. The player sees
                            // YouFailed and no GameOver is sent. For example, holding Food3 alone
                            // and gaining Food2 leaves Food1 empty, which gives Lose.
                            var p1Status = CheckWin(Player1Progress);
                            switch (p1Status)
                            {
                                case WinType.Lose:
                                    GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.YouFailed, Player = Players.Player1});
                                    break;
                                case WinType.Win:
                                    GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.YouWon, Player = Players.Player1});
                                    GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player1);
                                    break;
                                // A full hand with trash still held is not yet a win. The player
                                // only gets a warning and must clear the trash on a later trash
                                // card.
                                case WinType.WinTrashOn:
                                    GameStream.DispatchEvent(GameStreamEvent.ViewWarning, Players.Player1);
                                    break;
                            }
                        }
                        else
                        {
                            GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.TooLate, Player = Players.Player1});
                        }
                    }
                    else
                    {
                        // A trash card empties this player's trash pile, but only for the first
                        // presser and only if the pile has something in it.
                        if (_currentCard.TrashCard)
                        {
                            if (Player1Progress.InTrash.Count > 0)
                            {
                                if (!_player2Press)
                                {
                                    Player1Progress.InTrash.Clear();

                                    GameStream.DispatchEvent(GameStreamEvent.FromTrash, Players.Player1);

                                    // This is how a WinTrashOn player finishes. For example, with
                                    // all three slots held and two trash items, clearing the trash
                                    // makes CheckWin return Win, which sends YouWon and GameOver.
                                    var p1Status = CheckWin(Player1Progress);
                                    switch (p1Status)
                                    {
                                        case WinType.Lose:
                                            GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.Good, Player = Players.Player1});
                                            break;
                                        case WinType.Win:
                                            GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.YouWon, Player = Players.Player1});
                                            GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player1);
                                            break;
                                        case WinType.WinTrashOn:
                                            GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.Good, Player = Players.Player1});
                                            break;
                                    }
                                }
                                else
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.TooLate, Player = Players.Player1});
                                }
                            }
                            else
                            {
                                // With nothing to clear, the first presser sees YouFailed. A
                                // second presser gets no message at all on this path.
                                if (!_player2Press) GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.YouFailed, Player = Players.Player1});
                            }
                        }
                        else if (_currentCard.DataFood.ElementAt(0).Key == FoodType.Rat)
                        {
                            // The first presser on a rat card removes one held food from the
                            // opponent, not from themselves.
                            if (!_player2Press)
                            {
                                FoodType dropFood = FoodType.Empty;

                                // Takes the last held entry in the dictionary's enumeration order
                                // of the other player. When nothing is held, dropFood stays Empty.
                                foreach (var item in Player2Progress.HoldedFood.Where(item => item.Value))
                                {
                                    dropFood = item.Key;
                                }

                                if(dropFood != FoodType.Empty)
                                    Player2Progress.HoldedFood[dropFood] = false;

                                // Dispatched even when dropFood is Empty, so listeners must handle
                                // a rat that takes nothing.
                                GameStream.DispatchEvent(GameStreamEvent.Rat, new RatPack {Player = Players.Player1, Food = dropFood});
                                // The rat attack also ends this player's turn on the card with the
                                // YouFailed message.
                                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.YouFailed, Player = Players.Player1});
                            }
                            else
                            {
                                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.TooLate, Player = Players.Player1});
                            }
                        }

                        else
                        {
                            // Reached by bad food, or by good food when all slots are held. The
                            // first DataFood value is stored as the trash item, and this path does
                            // not check whether the other player already pressed.
                            Player1Progress.InTrash.Add(_currentCard.DataFood.ElementAt(0).Value);

                            GameStream.DispatchEvent(GameStreamEvent.ToTrash, new TrashPack {Player = Players.Player1, UpdatedCount = Player1Progress.InTrash.Count});

                            // A fourth trash item ends the game. GameOver goes to the other
                            // player, who is treated as the winner.
                            if (Player1Progress.InTrash.Count >= 4)
                            {
                                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.ToManyTrash, Player = Players.Player1});
                                GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player2);
                            }
                            else
                            {
                                // Good food that was not needed reads as AlreadyHave, and anything
                                // else reads as Trash.
                                GameStream.DispatchEvent(GameStreamEvent.ViewMessage,
                                    new MessPack {MessType = _currentCard.GoodFood ? MessTypes.AlreadyHave : MessTypes.Trash, Player = Players.Player1});
                            }
                        }
                    }
                    break;
                // Same rules as Player1: the rat takes food from Player1, and a trash overflow
                // sends GameOver naming Player1.
                case Players.Player2:

                    if (_player2Press) return;
                    _player2Press = true;

                    neededFood = _currentCard.GoodFood;

                    // Same full-hand check as Player1, so good food that is no longer needed goes
                    // to Player2's trash.
                    if (Player2Progress.HoldedFood[FoodType.Food1] && Player2Progress.HoldedFood[FoodType.Food2] && Player2Progress.HoldedFood[FoodType.Food3])
                    {
                        neededFood = false;
                    }

                    if (neededFood)
                    {
                        // Checks Player1's flag because only the first presser on the card may
                        // take the food.
                        if (!_player1Press)
                        {
                            if (!Player2Progress.HoldedFood[FoodType.Food1]) newHeldedFood = FoodType.Food1;
                            if (!Player2Progress.HoldedFood[FoodType.Food2]) newHeldedFood = FoodType.Food2;
                            if (!Player2Progress.HoldedFood[FoodType.Food3]) newHeldedFood = FoodType.Food3;

                            Player2Progress.HoldedFood[newHeldedFood] = true;

                            GameStream.DispatchEvent(GameStreamEvent.SetCheckImages, new ChecksPack {Food = newHeldedFood, Player = Players.Player2});

                            var p2Status = CheckWin(Player2Progress);
                            switch (p2Status)
                            {
                                case WinType.Lose:
                                    GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.YouFailed, Player = Players.Player2});
                                    break;
                                case WinType.Win:
                                    GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.YouWon, Player = Players.Player2});
                                    GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player2);

                                    break;
                                case WinType.WinTrashOn:
                                    GameStream.DispatchEvent(GameStreamEvent.ViewWarning, Players.Player2);
                                    break;
                            }
                        }
                        else
                        {
                            GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.TooLate, Player = Players.Player2});
                        }
                    }
                    else
                    {
                        if (_currentCard.TrashCard)
                        {
                            if (Player2Progress.InTrash.Count > 0)
                            {
                                if (!_player1Press)
                                {
                                    Player2Progress.InTrash.Clear();

                                    GameStream.DispatchEvent(GameStreamEvent.FromTrash, Players.Player2);

                                    var p2Status = CheckWin(Player2Progress);
                                    switch (p2Status)
                                    {
                                        case WinType.Lose:
                                            GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.Good, Player = Players.Player2});
                                            break;
                                        case WinType.Win:
                                            GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.YouWon, Player = Players.Player2});
                                            GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player2);
                                            break;
                                        case WinType.WinTrashOn:
                                            GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.Good, Player = Players.Player2});
                                            break;
                                    }
                                }
                                else
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.TooLate, Player = Players.Player2});
                                }
                            }
                            else
                            {
                                if (!_player1Press) GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.YouFailed, Player = Players.Player2});
                            }
                        }
                        else if (_currentCard.DataFood.ElementAt(0).Key == FoodType.Rat)
                        {
                            if (!_player1Press)
                            {
                                FoodType dropFood = FoodType.Empty;

                                // Keeps the last held entry in enumeration order, just as the
                                // Player1 branch does.
                                foreach (var item in Player1Progress.HoldedFood.Where(item => item.Value))
                                {
                                    dropFood = item.Key;
                                }

                                if (dropFood != FoodType.Empty)
                                    Player1Progress.HoldedFood[dropFood] = false;

                                GameStream.DispatchEvent(GameStreamEvent.Rat, new RatPack { Player = Players.Player2, Food = dropFood });
                                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack { MessType = MessTypes.YouFailed, Player = Players.Player2 });
                            }
                            else
                            {
                                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack { MessType = MessTypes.TooLate, Player = Players.Player2 });
                            }
                        }
                        else
                        {
                            Player2Progress.InTrash.Add(_currentCard.DataFood.ElementAt(0).Value);

                            GameStream.DispatchEvent(GameStreamEvent.ToTrash, new TrashPack {Player = Players.Player2, UpdatedCount = Player2Progress.InTrash.Count});

                            // The limit matches Player1's. For example, a count of 3 plus this
                            // item gives 4, so Player2 gets ToManyTrash and Player1 is named in
                            // GameOver.
                            if (Player2Progress.InTrash.Count >= 4)
                            {
                                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.ToManyTrash, Player = Players.Player2});
                                GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player1);
                            }
                            else
                            {
                                GameStream.DispatchEvent(GameStreamEvent.ViewMessage,
                                    new MessPack {MessType = _currentCard.GoodFood ? MessTypes.AlreadyHave : MessTypes.Trash, Player = Players.Player2});
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns Lose if any entry in HoldedFood is false. Otherwise it returns WinTrashOn when
        /// the trash is not empty, and Win when it is.
        /// </summary>
        private static WinType CheckWin(Player player)
        {
            var winResult = WinType.Win;

            // The loop body only sets a flag, so one false entry is enough for Lose. An empty
            // HoldedFood leaves the result as Win.
            foreach (var item in player.HoldedFood.Where(item => !item.Value))
            {
                winResult = WinType.Lose;
            }

            if (winResult == WinType.Win)
            {
                if (player.InTrash.Count > 0)
                {
                    winResult = WinType.WinTrashOn;
                }
            }

            return winResult;
        }

        /// <summary>
        /// Carries the winner from StopMysteryBox to the delayed callback. It is set only in the
        /// two branches that have a winner.
        /// </summary>
        private Players _mysteryBoxWinner;

        /// <summary>
        /// Starts a mystery-box contest and must run before any box touches or StopMysteryBox. It
        /// activates both boxes and plays the MysteryBox sound.
        /// </summary>
        internal void SetMysteriesBox(MysteryBox box1, MysteryBox box2)
        {
            _mysteryBoxPlayer1 = box1;
            _mysteryBoxPlayer2 = box2;

            _mysteryBoxPlayer1.Activate();
            _mysteryBoxPlayer2.Activate();

            Sounds.PlaySound("MysteryBox");
        }

        /// <summary>
        /// Sends a tap to the pressing player's own box. Enum values other than the two players are
        /// ignored.
        /// </summary>
        internal void OnPlayerPressMysteryBox(Players player)
        {
            switch (player)
            {
                case Players.Player1:
                    _mysteryBoxPlayer1.OnTouch();
                    break;

                case Players.Player2:
                    _mysteryBoxPlayer2.OnTouch();
                    break;
            }
        }

        /// <summary>
        /// Ends the contest by comparing touch counts. For example, 7 touches against 5 makes
        /// Player1 the winner, and equal counts are a tie.
        /// </summary>
        internal void StopMysteryBox()
        {
            // A tie gives no reward card and returns early, sending OnMysteryBoxDone with 1.0f
            // instead of the success delay used below.
            if (_mysteryBoxPlayer1.TouchCount == _mysteryBoxPlayer2.TouchCount) //tie
            {
                _mysteryBoxPlayer1.Deactivate(ResultType.Equal, null);
                _mysteryBoxPlayer2.Deactivate(ResultType.Equal, null);

                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.DeadHeat, Player = Players.Player1});
                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.DeadHeat, Player = Players.Player2});

                GameStream.DispatchEvent(GameStreamEvent.OnMysteryBoxDone, 1.0f);
                return;
            }
            else if (_mysteryBoxPlayer1.TouchCount > _mysteryBoxPlayer2.TouchCount)
            {
                // The reward card replaces the current card, so the winner's later replayed press
                // is judged against it.
                _currentCard = CardGenerator.GetSomeGoodies(Players.Player1);

                _mysteryBoxPlayer1.Deactivate(ResultType.Win, _currentCard);
                _mysteryBoxPlayer2.Deactivate(ResultType.Lose, null);

                // The loser's message is TooLate, the same one used when the other player pressed
                // a card first.
                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.TooLate, Player = Players.Player2});

                _mysteryBoxWinner = Players.Player1;

                // Runs the winner's press through the stored MonoBehaviour with a 1f value. The
                // press flags are still clear because the mystery-box press returned before
                // setting them, so the replay gets past the once-per-card check.
                _monoBehaviour.StartCoroutine(Utils.SetTimer(1f, DelayedInvokedMysteryBoxWin));
            }
            else
            {
                _currentCard = CardGenerator.GetSomeGoodies(Players.Player2);

                _mysteryBoxPlayer2.Deactivate(ResultType.Win, _currentCard);
                _mysteryBoxPlayer1.Deactivate(ResultType.Lose, null);

                GameStream.DispatchEvent(GameStreamEvent.ViewMessage, new MessPack {MessType = MessTypes.TooLate, Player = Players.Player1});

                _mysteryBoxWinner = Players.Player2;

                _monoBehaviour.StartCoroutine(Utils.SetTimer(1f, DelayedInvokedMysteryBoxWin));
            }

            // Reached only when there is a winner, because the tie branch returns earlier.
            GameStream.DispatchEvent(GameStreamEvent.OnMysteryBoxDone, TimeDelayPlayerMysteryBoxSuccess);
        }

        /// <summary>
        /// Callback for the timer. It replays a normal press by the stored winner on the reward
        /// card, so the standard OnPlayerPress rules decide what the reward does.
        /// </summary>
        private void DelayedInvokedMysteryBoxWin()
        {
            OnPlayerPress(_mysteryBoxWinner);
        }
    }
}
