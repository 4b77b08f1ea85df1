/*
 * Runs the rules of a two-player tap game played on one shared card. GenerateCard draws a card
 * from CardGenerator, clears both per-card press flags and broadcasts the card over GameStream.
 * OnPlayerPress then resolves each player's tap against that card: it updates the players'
 * HoldedFood and InTrash data in GameProgress and dispatches messages, warnings and game-over
 * events. Only each player's first tap on a card counts, and most outcomes give TooLate to a
 * player whose opponent tapped first. A mystery-box card sends taps to a touch-count duel instead:
 * SetMysteriesBox activates two MysteryBox objects, OnPlayerPressMysteryBox counts touches, and
 * StopMysteryBox compares the counts. StopMysteryBox gives the winner a new card and, one second
 * later, replays that player's press on it through OnPlayerPress.
 */
using System.Linq;
using Common;
using Common.EventSystem.Streams;
using Common.Model;
using Common.Pack;
using UnityEngine;

namespace Customer.Slob.Model.Logic
{
    /// <summary>
    /// Game keeps only per-card state; the players' lasting progress lives in GameProgress and is
    /// read and written here directly, so both player branches and CheckWin work on the same shared
    /// data. Every outcome is reported by dispatching GameStream events, never by return values.
    /// </summary>
    public class Game
    {
        // Текущее состояние игры
        private GeneratedCard _currentCard;
        /// <summary>
        /// These flags record whether each player has pressed on the current card. Only the first
        /// press per player per card counts, and whoever presses second on a contested card gets
        /// the TooLate message.
        /// </summary>
        private bool _player1Press;
        /// <summary>
        /// The flags are read crosswise: player 1's branch tests _player2Press to decide TooLate,
        /// and player 2's branch tests _player1Press.
        /// </summary>
        private bool _player2Press;
        /// <summary>
        /// Both boxes are assigned only in SetMysteriesBox, and OnPlayerPressMysteryBox and
        /// StopMysteryBox use them with no null check, so SetMysteriesBox has to run before either
        /// of those.
        /// </summary>
        private MysteryBox _mysteryBoxPlayer1;
        private MysteryBox _mysteryBoxPlayer2;
        /// <summary>
        /// Game is not a MonoBehaviour itself, so it keeps this one only to start the delayed
        /// coroutine in StopMysteryBox.
        /// </summary>
        private readonly MonoBehaviour _monoBehaviour;
        /// <summary>
        /// Written by StopMysteryBox when one player wins the duel, and read by
        /// DelayedInvokedMysteryBoxWin one second later; a tie leaves it at its previous value.
        /// </summary>
        private Players _mysteryBoxWinner;

        // Внутренние типы
        private enum WinType
        {
            /// <summary>
            /// CheckWin returns this when every HoldedFood value is true and InTrash is empty.
            /// </summary>
            Win,        //победа
            /// <summary>
            /// Every HoldedFood value is true but InTrash still has entries; clearing InTrash with
            /// a trash card turns this into Win.
            /// </summary>
            WinTrashOn, //потенциальная победа (надо доесть мусор)
            /// <summary>
            /// At least one HoldedFood value is false; in this case the trash is not looked at.
            /// </summary>
            Lose        //поражение
        }


        /// <summary>
        /// The MonoBehaviour is stored for the life of this Game and is used only to run the
        /// mystery-box timer.
        /// </summary>
        internal Game(MonoBehaviour mono)
        {
            _monoBehaviour = mono;
            // The generator is reset once per Game, before GenerateCard can be called on it.
            CardGenerator.Reset();
        }


        /// <summary>
        /// Each new card clears both press flags, so both players can press again on it. The card
        /// event goes out before any RatAppears or TrashAppears message for that card.
        /// </summary>
        internal void GenerateCard()
        {
            // Генерация еды
            _currentCard = CardGenerator.Generate();
            // Without this reset, every press after the first card would stop at the flag check in
            // OnPlayerPress and do nothing.
            _player1Press = false;
            _player2Press = false;
            // From here on, OnPlayerPress reads this card. The kind of card is decided from the
            // first DataFood entry only, both here and in OnPlayerPress, so DataFood needs at
            // least one entry, or ElementAt throws.
            GameStream.DispatchEvent(GameStreamEvent.CreateCard, _currentCard);


            // Открытие предметов у игроков
            if (_currentCard.DataFood.ElementAt(0).Key == FoodType.Rat)
            {
                // Each player gets their own RatAppears message, because either of them may press
                // the rat card.
                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                {
                    MessType = MessTypes.RatAppears,
                    Player = Players.Player1
                });

                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                {
                    MessType = MessTypes.RatAppears,
                    Player = Players.Player2
                });
            }


            // The trash test is separate from the rat test, so a card that is both sends both
            // pairs of messages, the rat messages first.
            if (_currentCard.TrashCard)
            {
                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                {
                    MessType = MessTypes.TrashAppears,
                    Player = Players.Player1
                });

                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                {
                    MessType = MessTypes.TrashAppears,
                    Player = Players.Player2
                });
            }
        }


        /// <summary>
        /// This handles one tap on the current card and applies whichever rule the card triggers.
        /// The checks run in a fixed order: the mystery box, then edible food not yet held, then
        /// trash cards, then the steal card, then the swap card, and otherwise the card is added to
        /// the player's trash.
        /// </summary>
        internal void OnPlayerPress(Players pType)
        {
            // A mystery box skips the press flags and the player check entirely. Every tap on it,
            // from either player, only starts the duel and changes no state.
            if (_currentCard.DataFood.ElementAt(0).Key == FoodType.MysteryBox) //муха анонимно забирает жука
            {
                // Neither press flag is set here, so both flags are still false when
                // StopMysteryBox later replays the winner's press on the new card.
                GameStream.DispatchEvent(GameStreamEvent.OnMysteryBox, null);
                return;
            }

            // The two cases apply the same rules with the players mirrored, so a change to one
            // branch needs the matching change in the other. A value other than Player1 or Player2
            // matches neither case and does nothing.
            switch (pType)
            {
                case Players.Player1:
                    
                    // A repeat press by the same player on the same card returns here and sends no
                    // event at all.
                    if (_player1Press) return;
                    // The flag is set before any outcome is known, so even a press that ends in
                    // YouFailed, or in no event, uses up this player's one press on the card.
                    _player1Press = true;

                    // Проверка для съедобной еды
                    if (_currentCard.GoodFood)
                    {
                        // Дополняем текущую еду
                        if (!GameProgress.Player1Progress.HoldedFood[_currentCard.DataFood.ElementAt(0).Key])
                        {
                            // Если еще не ели
                            if (!_player2Press)
                            {
                                // Only the first presser on edible food they don't hold gets to
                                // mark it held; the other player's HoldedFood is not touched.
                                GameProgress.Player1Progress.HoldedFood[_currentCard.DataFood.ElementAt(0).Key] = true; // отмечаем что держим
                                GameStream.DispatchEvent(GameStreamEvent.SetCheckImages, new ChecksPack()
                                {
                                    Food = _currentCard.DataFood.ElementAt(0).Key,
                                    Player = Players.Player1
                                });

                                
                                // Example: if player 1 now holds every food and InTrash is empty,
                                // the result is Win. Holding every food with two trash entries
                                // gives WinTrashOn. Any food still false gives Lose.
                                var won = CheckWin(GameProgress.Player1Progress);
                                switch (won) // отдают удобренем
                                {
                                    case WinType.Win:
                                        GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                        {
                                            MessType = MessTypes.YouWon,
                                            Player = Players.Player1
                                        });
                                        GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player1);
                                        break;
                                    // WinTrashOn does not end the game here: it only shows a
                                    // warning, and the player still has to clear InTrash with a
                                    // trash card.
                                    case WinType.WinTrashOn:
                                        GameStream.DispatchEvent(GameStreamEvent.ViewWarning, Players.Player1);
                                        break;
                                    // Lose here only means that some food is still missing; the
                                    // food just marked held stays held.
                                    case WinType.Lose:
                                        GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                        {
                                            MessType = MessTypes.YouFailed,
                                            Player = Players.Player1
                                        });
                                        break;
                                }
                            }
                            else // еще не запустился счетчик у второго игрока
                            {
                                // Player 2 took this card first, so HoldedFood is left as it was
                                // and player 1 is only told TooLate.
                                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                {
                                    MessType = MessTypes.TooLate,
                                    Player = Players.Player1
                                });
                            }
                            // This return ends only the case of food not yet held. Good food that
                            // player 1 already holds skips it and falls through to the checks
                            // below; with no trash flag, no rat and no HandPack, it is added to
                            // InTrash and reported as AlreadyHave.
                            return;
                        }
                    }

                    // Проверка для мусорной еды
                    if (_currentCard.TrashCard)
                    {
                        // Удаляем из стека мусора
                        if (GameProgress.Player1Progress.InTrash.Count > 0)
                        {
                            // Clearing needs both a non-empty InTrash and no earlier press by
                            // player 2; a contested trash card gives TooLate to the second presser
                            // even if they have trash.
                            if (!_player2Press)
                            {
                                // The whole list is emptied at once, not one entry: three entries,
                                // for example, go straight to zero.
                                GameProgress.Player1Progress.InTrash.Clear();
                                // FromTrash goes out before the win check, so listeners see the
                                // emptied trash before any YouWon or Good message.
                                GameStream.DispatchEvent(GameStreamEvent.FromTrash, Players.Player1);

                                // After clearing, the result can only be Win or Lose, since the
                                // trash is now empty. A Lose shows Good.
                                var won2 = CheckWin(GameProgress.Player1Progress);
                                if (won2 == WinType.Win)
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = MessTypes.YouWon,
                                        Player = Players.Player1
                                    });
                                    GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player1);
                                }
                                else
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = MessTypes.Good,
                                        Player = Players.Player1
                                    });
                                }

                                return;
                            }

                            // Если уже открыт - произошел неуспех
                            GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                            {
                                MessType = MessTypes.TooLate,
                                Player = Players.Player1
                            });
                            return;
                        }

                        // Нет мусора - штраф
                        if (!_player2Press)
                        {
                            // With empty trash, pressing a trash card only brings a penalty
                            // message and changes no state. If player 2 pressed first, this block
                            // is skipped and the press ends at the break with no event.
                            GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                            {
                                MessType = MessTypes.YouFailed,
                                Player = Players.Player1
                            });
                            return;
                        }
                    }
                    else
                    {
                        // Дополняем мусорную еды или мету рюкзачка
                        if (_currentCard.DataFood.ElementAt(0).Key == FoodType.Rat) // если у нас жук - мухоед, то вырывает у Игрока 2 жука
                        {
                            // Stealing works only for the first presser on the rat card; a later
                            // presser gets TooLate and nothing is taken.
                            if (!_player2Press)
                            {
                                // This takes the last held food in the dictionary's enumeration
                                // order. If player 2 holds nothing, the value stays Empty, nothing
                                // is removed, and Rat still goes out with Empty.
                                var foodType = FoodType.Empty;
                                foreach (var item in GameProgress.Player2Progress.HoldedFood
                                    .Where(item => item.Value))
                                    foodType = item.Key;

                                if (foodType != FoodType.Empty) // у 2 отбираем пидражку
                                    GameProgress.Player2Progress.HoldedFood[foodType] = false;

                                GameStream.DispatchEvent(GameStreamEvent.Rat, new RatPack() // кинулся в игрока 2, по визуалу показываем
                                {
                                    Player = Players.Player1,
                                    Food = foodType
                                });
                                
                                // In this branch the rat press always ends with YouFailed for the
                                // presser, whether or not any food was taken from player 2.
                                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                {
                                    MessType = MessTypes.YouFailed,
                                    Player = Players.Player1
                                });
                            }
                            else
                            {
                                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                {
                                    MessType = MessTypes.TooLate,
                                    Player = Players.Player1
                                });
                            }
                        }
                        // меняемся предметами из рюкзачка
                        else
                        {
                            // A non-null HandPack marks a swap card. Without one, the card goes to
                            // the trash-stacking step in the else branch.
                            if (_currentCard.HandPack != null)
                            {
                                //Отдает предмет - P1 =trash
                                //Получает предмет - P2 = gep
                                if (!_player2Press)
                                {
                                    // The swap only moves an item when the card names one for this
                                    // player. An Empty entry gives YouFailed instead.
                                    // Player1TakeFromPlayer2 is used for player 1 only, and player
                                    // 2 reads Player2TakeFromPlayer1.
                                    if (_currentCard.HandPack.Player1TakeFromPlayer2 != FoodType.Empty)
                                    {
                                        // The item is set held for player 1 and cleared for player
                                        // 2 in one step, whether or not player 2 actually held it.
                                        // No win check runs here; OnHandDone is where a player's
                                        // state is checked after a swap.
                                        GameProgress.Player1Progress.HoldedFood[_currentCard.HandPack.Player1TakeFromPlayer2] = true;
                                        GameProgress.Player2Progress.HoldedFood[_currentCard.HandPack.Player1TakeFromPlayer2] = false;
                                        // The whole HandPack goes out with the event, so listeners
                                        // get both players' swap entries, not just player 1's.
                                        GameStream.DispatchEvent(GameStreamEvent.OnHand, new HandPackGameSend()
                                        {
                                            Player = Players.Player1,
                                            HandPackage = _currentCard.HandPack
                                        });
                                    }
                                    else
                                        GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                        {
                                            MessType = MessTypes.YouFailed,
                                            Player = Players.Player1
                                        });
                                }
                                else
                                {
                                    // Player 2 pressed the swap card first, so no items move and
                                    // player 1 only gets TooLate.
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = MessTypes.TooLate,
                                        Player = Players.Player1
                                    });
                                }
                                
                                
                                
                            }
                            else
                            {
                                // копим в стек
                                GameProgress.Player1Progress.InTrash.Add(_currentCard.DataFood.ElementAt(0).Value);
                                // This step does not look at _player2Press, so a single card can
                                // be stacked by both players. UpdatedCount is read after the Add,
                                // so it is the new size.
                                GameStream.DispatchEvent(GameStreamEvent.ToTrash, new TrashPack()
                                {
                                    Player = Players.Player1,
                                    UpdatedCount = GameProgress.Player1Progress.InTrash.Count
                                });

                                // Example: with three entries, one more Add makes Count 4, player
                                // 1 gets ToManyTrash and GameOver is sent with Player2. In the Win
                                // paths, GameOver carries the winner the same way.
                                if (GameProgress.Player1Progress.InTrash.Count >= 4)
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = MessTypes.ToManyTrash,
                                        Player = Players.Player1
                                    });
                                    GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player2);
                                }
                                else
                                {
                                    // Below four entries, the message tells why the card was
                                    // stacked: AlreadyHave for edible food that was already held,
                                    // Trash for anything else.
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = _currentCard.GoodFood ? MessTypes.AlreadyHave : MessTypes.Trash,
                                        Player = Players.Player1
                                    });
                                }
                            }
                        }
                    }
                    break;

                case Players.Player2:

                    // Player 2's branch mirrors player 1's, with each player's flags and progress
                    // swapped.
                    if (_player2Press) return;
                    // As for player 1, the flag is set before the outcome is known, so this press
                    // is used up whatever happens next.
                    _player2Press = true;

                    // Проверка для съедобной еды
                    if (_currentCard.GoodFood)
                    {
                        // Дополняем текущую еду
                        if (!GameProgress.Player2Progress.HoldedFood[_currentCard.DataFood.ElementAt(0).Key])
                        {
                            // Если еще не ели
                            if (!_player1Press)
                            {
                                // Marked held only when player 1 has not pressed this card; player
                                // 1's HoldedFood is not touched.
                                GameProgress.Player2Progress.HoldedFood[_currentCard.DataFood.ElementAt(0).Key] = true; // отмечаем что держим
                                GameStream.DispatchEvent(GameStreamEvent.SetCheckImages, new ChecksPack()
                                {
                                    Food = _currentCard.DataFood.ElementAt(0).Key,
                                    Player = Players.Player2
                                });

                                // Same result rules as for player 1, applied to player 2's own
                                // food and trash.
                                var won = CheckWin(GameProgress.Player2Progress);
                                switch (won)
                                {
                                    case WinType.Win:
                                        GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                        {
                                            MessType = MessTypes.YouWon,
                                            Player = Players.Player2
                                        });
                                        GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player2);
                                        break;
                                    case WinType.WinTrashOn:
                                        GameStream.DispatchEvent(GameStreamEvent.ViewWarning, Players.Player2);
                                        break;
                                    case WinType.Lose:
                                        GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                        {
                                            MessType = MessTypes.YouFailed,
                                            Player = Players.Player2
                                        });
                                        break;
                                }
                            }
                            else // еще не запустился счетчик у первого игрока
                            {
                                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                {
                                    MessType = MessTypes.TooLate,
                                    Player = Players.Player2
                                });
                            }
                            // As in player 1's branch, already-held edible food skips this return
                            // and falls through to the trash and swap checks.
                            return;
                        }
                    }

                    // Проверка для мусорной еды
                    if (_currentCard.TrashCard)
                    {
                        // Удаляем из стека мусора
                        if (GameProgress.Player2Progress.InTrash.Count > 0)
                        {
                            if (!_player1Press)
                            {
                                // The whole of player 2's trash is emptied; after that CheckWin
                                // can only give Win or Lose, and Lose shows Good.
                                GameProgress.Player2Progress.InTrash.Clear();
                                GameStream.DispatchEvent(GameStreamEvent.FromTrash, Players.Player2);

                                var won2 = CheckWin(GameProgress.Player2Progress);
                                if (won2 == WinType.Win)
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = MessTypes.YouWon,
                                        Player = Players.Player2
                                    });
                                    GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player2);
                                }
                                else
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = MessTypes.Good,
                                        Player = Players.Player2
                                    });
                                }

                                return;
                            }

                            // Если уже открыт - произошел неуспех
                            GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                            {
                                MessType = MessTypes.TooLate,
                                Player = Players.Player2
                            });
                            return;
                        }

                        // Нет мусора - штраф
                        if (!_player1Press)
                        {
                            // Empty trash on a trash card gives only a penalty, and nothing at all
                            // if player 1 pressed first.
                            GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                            {
                                MessType = MessTypes.YouFailed,
                                Player = Players.Player2
                            });
                            return;
                        }
                    }
                    else
                    {
                        // Дополняем мусорную еды или мету рюкзачка
                        if (_currentCard.DataFood.ElementAt(0).Key == FoodType.Rat) // ворует жука
                        {
                            if (!_player1Press)
                            {
                                // Takes the last food player 1 holds, in enumeration order; if
                                // player 1 holds nothing, the value stays Empty and nothing is
                                // removed.
                                var foodType = FoodType.Empty;
                                foreach (var item in GameProgress.Player1Progress.HoldedFood.Where(item => item.Value))
                                    foodType = item.Key;

                                if (foodType != FoodType.Empty) // у 1 отбираем пидражку
                                    GameProgress.Player1Progress.HoldedFood[foodType] = false;

                                // The event still goes out when nothing was taken, with Food set
                                // to Empty.
                                GameStream.DispatchEvent(GameStreamEvent.Rat, new RatPack() // кинулся в игрока 1, по визуалу показываем
                                {
                                    Player = Players.Player2,
                                    Food = foodType
                                });

                                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                {
                                    MessType = MessTypes.YouFailed,
                                    Player = Players.Player2
                                });
                            }
                            else
                            {
                                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                {
                                    MessType = MessTypes.TooLate,
                                    Player = Players.Player2
                                });
                            }
                        }
                        // меняемся предметами из рюкзачка
                        else
                        {
                            if (_currentCard.HandPack != null)
                            {
                                //Получает предмет - P1 = gep
                                //Отдает предмет - P2 =trash
                                if (!_player1Press)
                                {
                                    // Player 2 reads its own entry of the HandPack;
                                    // Player1TakeFromPlayer2 is not used on this side.
                                    if (_currentCard.HandPack.Player2TakeFromPlayer1 != FoodType.Empty)
                                    {
                                        // Player 2 gains the item and player 1 loses it, whether
                                        // or not player 1 held it; the win check is left to
                                        // OnHandDone.
                                        GameProgress.Player2Progress.HoldedFood[_currentCard.HandPack.Player2TakeFromPlayer1] = true;
                                        GameProgress.Player1Progress.HoldedFood[_currentCard.HandPack.Player2TakeFromPlayer1] = false;
                                        GameStream.DispatchEvent(GameStreamEvent.OnHand, new HandPackGameSend()
                                        {
                                            Player = Players.Player2,
                                            HandPackage = _currentCard.HandPack
                                        });
                                    }
                                    else
                                        GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                        {
                                            MessType = MessTypes.YouFailed,
                                            Player = Players.Player2
                                        });
                                }
                                else
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = MessTypes.TooLate,
                                        Player = Players.Player2
                                    });
                                }
                            }
                            else
                            {
                                // копим в стек
                                GameProgress.Player2Progress.InTrash.Add(_currentCard.DataFood.ElementAt(0).Value);
                                // Like player 1's stacking step, this does not check _player1Press
                                // before adding to InTrash.
                                GameStream.DispatchEvent(GameStreamEvent.ToTrash, new TrashPack()
                                {
                                    Player = Players.Player2,
                                    UpdatedCount = GameProgress.Player2Progress.InTrash.Count
                                });

                                // Four or more entries end the game with Player1 sent as winner,
                                // after player 2 gets ToManyTrash.
                                if (GameProgress.Player2Progress.InTrash.Count >= 4)
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = MessTypes.ToManyTrash,
                                        Player = Players.Player2
                                    });
                                    GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player1);
                                }
                                else
                                {
                                    GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                                    {
                                        MessType = _currentCard.GoodFood ? MessTypes.AlreadyHave : MessTypes.Trash,
                                        Player = Players.Player2
                                    });
                                }
                            }
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Reads only the given Player's data and changes nothing. Any false HoldedFood value gives
        /// Lose. An empty HoldedFood gives Win, since the loop body never runs. InTrash matters
        /// only when every food is held.
        /// </summary>
        private static WinType CheckWin(Player player)
        {
            // Определяется был успех сьесть или нет
            var won = WinType.Win;
            // The loop sets Lose for each missing food, so one false value is enough and later
            // ones change nothing.
            foreach (var item in player.HoldedFood.Where(item => !item.Value))
                won = WinType.Lose;

            // А был еще мусор не доеден
            if (won == WinType.Win && player.InTrash.Count > 0)
                won = WinType.WinTrashOn;
            return won;
        }


        /// <summary>
        /// The swap branches of OnPlayerPress send OnHand with no win check; this method checks the
        /// given player's state. Unless that player has won, it asks for the next card with a 0.8
        /// second delay.
        /// </summary>
        internal void OnHandDone(Players player)
        {
            if (player == Players.Player1)
                switch (CheckWin(GameProgress.Player1Progress)) // отдают удобренем
                {
                    // On Win no next card is requested; the game ends with this player as winner.
                    case WinType.Win:
                        GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                        {
                            MessType = MessTypes.YouWon,
                            Player = Players.Player1
                        });
                        GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player1);
                        break;

                    case WinType.WinTrashOn:
                        GameStream.DispatchEvent(GameStreamEvent.ViewWarning, Players.Player1);
                        // Unlike OnPlayerPress, where WinTrashOn only warns, here the game also
                        // moves on to the next card.
                        GameStream.DispatchEvent(GameStreamEvent.GenerateNextCard, 0.8f);
                        break;

                    case WinType.Lose:
                        GameStream.DispatchEvent(GameStreamEvent.GenerateNextCard, 0.8f);
                        break;
                }
            
            // There are two independent ifs; any value other than Player1 or Player2 matches
            // neither and does nothing.
            if (player == Players.Player2)
                switch (CheckWin(GameProgress.Player2Progress)) // отдают удобренем
                {
                    case WinType.Win:
                        GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                        {
                            MessType = MessTypes.YouWon,
                            Player = Players.Player2
                        });
                        GameStream.DispatchEvent(GameStreamEvent.GameOver, Players.Player2);
                        break;

                    case WinType.WinTrashOn:
                        GameStream.DispatchEvent(GameStreamEvent.ViewWarning, Players.Player2);
                        GameStream.DispatchEvent(GameStreamEvent.GenerateNextCard, 0.8f);
                        break;

                    case WinType.Lose:
                        GameStream.DispatchEvent(GameStreamEvent.GenerateNextCard, 0.8f);
                        break;
                }
        }


        /// <summary>
        /// Stores and activates both boxes together and plays the MysteryBox sound. It has to run
        /// before OnPlayerPressMysteryBox or StopMysteryBox; calling it again replaces both boxes.
        /// </summary>
        internal void SetMysteriesBox(MysteryBox box1, MysteryBox box2)
        {
            _mysteryBoxPlayer1 = box1;
            _mysteryBoxPlayer2 = box2;
            _mysteryBoxPlayer1.Activate();
            _mysteryBoxPlayer2.Activate();

            GameProgress.Sounds.PlaySound("MysteryBox");
        }


        /// <summary>
        /// Each touch goes to the pressing player's own box; the two TouchCount values are what
        /// StopMysteryBox compares.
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
        /// This settles the duel by comparing touch counts. On equal counts, which includes both
        /// counts being zero, both boxes close with no result, both players get DeadHeat, and the
        /// method returns before the OnMysteryBoxDone delay used for a decided duel.
        /// </summary>
        internal void StopMysteryBox()
        {
            // По результам игры определяем устройства
            if (_mysteryBoxPlayer1.TouchCount == _mysteryBoxPlayer2.TouchCount)
            {
                // продлеваем
                _mysteryBoxPlayer1.Deactivate(ResultType.Equal, null);
                _mysteryBoxPlayer2.Deactivate(ResultType.Equal, null);
                // On a tie, _currentCard is left as the mystery-box card and no replayed press is
                // scheduled.
                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack() // to developer
                {
                    MessType = MessTypes.DeadHeat,
                    Player = Players.Player1
                });
                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack() // to user
                {
                    MessType = MessTypes.DeadHeat,
                    Player = Players.Player2
                });

                // A tie still reports done, with a fixed one-second delay, and then returns before
                // the dispatch at the end of the method.
                GameStream.DispatchEvent(GameStreamEvent.OnMysteryBoxDone, 1f);
                return;
            }
            else if (_mysteryBoxPlayer1.TouchCount > _mysteryBoxPlayer2.TouchCount)
            {
                // Первый победил - разработчик
                _currentCard = CardGenerator.GetSomeGoodies(Players.Player1);
                // Example: 7 touches against 4 picks this branch. The goodies card replaces
                // _currentCard, so the delayed press resolves against it, and only the winner's
                // box is given the card.
                _mysteryBoxPlayer1.Deactivate(ResultType.Win, _currentCard);
                _mysteryBoxPlayer2.Deactivate(ResultType.Lose, null);
                // The loser is told TooLate right away, before the winner's press is replayed.
                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack() // отдаем карточку
                {
                    MessType = MessTypes.TooLate,
                    Player = Players.Player2
                });
                // Stored so that the parameterless timer callback knows whose press to replay.
                _mysteryBoxWinner = Players.Player1;
                
                // The press is replayed one second later. GenerateCard cleared both flags and
                // mystery-box taps never set them, so unless another press arrives first, the
                // winner's press counts as an uncontested first press.
                _monoBehaviour.StartCoroutine(Common.Utils.Utils.SetTimer(1f, DelayedInvokedMysteryBoxWin));
            }
            else
            {
                // Второй победил - пользователь
                _currentCard = CardGenerator.GetSomeGoodies(Players.Player2);
                _mysteryBoxPlayer2.Deactivate(ResultType.Win, _currentCard);
                _mysteryBoxPlayer1.Deactivate(ResultType.Lose, null);
                GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, new MessPack()
                {
                    MessType = MessTypes.TooLate,
                    Player = Players.Player1
                });
                _mysteryBoxWinner = Players.Player2;
                
                _monoBehaviour.StartCoroutine(Common.Utils.Utils.SetTimer(1f, DelayedInvokedMysteryBoxWin));
            }

            // Reached only when one player won. OnMysteryBoxDone goes out at once with
            // GameProgress.TimeDelayPlayerMysteryBoxSuccess, before the one-second timer fires.
            GameStream.DispatchEvent(GameStreamEvent.OnMysteryBoxDone, GameProgress.TimeDelayPlayerMysteryBoxSuccess);
        }
        

        /// <summary>
        /// Runs the winner's press as if they had tapped the goodies card themselves, so every rule
        /// in OnPlayerPress applies to it, including the flag check.
        /// </summary>
        private void DelayedInvokedMysteryBoxWin()
        {
            OnPlayerPress(_mysteryBoxWinner);
        }
        
    }
}
