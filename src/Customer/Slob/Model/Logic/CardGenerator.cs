/*
 * Picks the next card to deal in a two-player food game. Generate rolls 1 to 100 against stacked
 * bands. The good food and trap bands have fixed widths. The trash, rat, hand and mystery box
 * bands grow by one each call up to a cap and drop to zero when their card is dealt, and bad food
 * takes whatever is left. GetSomeGoodies instead gives one player the first good food whose
 * HoldedFood flag is false. Both read tables that Reset rebuilds from the loaded level's name, so
 * Reset has to run after the level loads and before cards are dealt, and the band widths live in
 * static fields shared by every caller.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Model;
using Common.Pack;
using UnityEngine;

namespace Customer.Slob.Model.Logic
{
    public static class CardGenerator
    {
        /// <summary>
        /// Card names for the special cards; trash goes into DataFood under the BadFood key, the
        /// others under their own FoodType key.
        /// </summary>
        const string TrashUrl = "Trash";
        const string RatUrl = "Rat";
        const string HandUrl = "Hand";
        const string MysteryBoxUrl = "MysteryBox";

        /// <summary>
        /// Rolls 1 to 30 of Generate's 1 to 100 give a good food card, and this share never
        /// changes.
        /// </summary>
        const int ProcentGoodFood = 30;

        /// <summary>
        /// Share of rolls, out of 100, that give the trap card in a level that has one.
        /// </summary>
        const int ProcentTrap = 8;

        /// <summary>
        /// Starts with the Slob's three foods and is rebuilt by Reset; static fields initialise in
        /// textual order, so FoodUrLs below sees this and BadFoodUrLs already filled.
        /// </summary>
        readonly static Dictionary<FoodType, string> GoodFoodUrLs = new Dictionary<FoodType, string>()
        {
            {FoodType.Food1, "Slob_MilkShake"},
            {FoodType.Food2, "Slob_Cheese"},
            {FoodType.Food3, "Slob_FriedChicken"}
        };

        /// <summary>
        /// Reset rewrites this list in place, which is why FoodUrLs keeps its own copy of the full
        /// list.
        /// </summary>
        readonly static List<string> BadFoodUrLs = new List<string>()
        {
            "Robber_PileOfWatches",
            "Robber_PileOfMoney",
            "Robber_PileOfJewelry",
            "Kid_Jelly",
            "Family_Sundaes",
            "Family_Nachos",
            "Family_Burgers",
            "Clown_Poo",
            "Clown_Underwear",
            "Clown_JarOfSpiders",
            "MovieStar_Salad",
            "MovieStar_SpringWater",
            "MovieStar_Lobster",
            "WarHero_Goat\u0092sMilk",
            "WarHero_BoiledEgg",
            "WarHero_LegOfHam"
        };

        /// <summary>
        /// Every customer's food, the Slob's first, each name beginning with its customer's name.
        /// </summary>
        internal readonly static List<string> FoodUrLs = GoodFoodUrLs.Values.Concat(BadFoodUrLs).ToList();

        /// <summary>
        /// Trap cards the loaded level may deal; Reset refills it from AllTrapUrLs.
        /// </summary>
        readonly static List<string> TrapUrLs = new List<string>() { "Slob_TRAP_1" };

        /// <summary>
        /// Every trap card, each name beginning with its customer's name.
        /// </summary>
        readonly static List<string> AllTrapUrLs = TrapUrLs.ToList();

        /// <summary>
        /// Current band widths out of 100; trash, rat, hand and box start at zero and Generate
        /// raises them by one per call, so a band that has just paid out needs several calls to
        /// widen again.
        /// </summary>
        static int _procentTrash,
            _procentRat,
            _procentHand,
            _procentTrap = ProcentTrap,
            _procentBox;

        /// <summary>
        /// Deals the loaded level's foods: the names beginning with its name, in the order they
        /// stand, are its good food Food1 to Food3, every other customer's food is bad food, and so
        /// with the trap cards. The trap share goes back to 8; Generate zeroes it when the level
        /// has no trap card.
        /// </summary>
        public static void Reset()
        {
            _procentHand = 0;
            _procentBox = 0;
            _procentRat = 0;
            _procentTrash = 0;
            _procentTrap = ProcentTrap;

            // The trailing underscore stops a name from matching a longer name that merely starts
            // with it; if the loaded level were named Kid, ownFood would be just Kid_Jelly, Food1
            // would map to it, and the other 18 names would become bad food.
            var prefix = Application.loadedLevelName + "_";
            var ownFood = FoodUrLs.Where(url => url.StartsWith(prefix)).ToList();
            // These three lists are cleared and refilled in place, while FoodUrLs and AllTrapUrLs
            // keep the full lists to rebuild from.
            GoodFoodUrLs.Clear();
            for (var i = 0; i < ownFood.Count; i++)
                GoodFoodUrLs.Add(FoodType.Food1 + i, ownFood[i]);
            BadFoodUrLs.Clear();
            // Except also drops repeated names; if nothing matches the prefix, GoodFoodUrLs stays
            // empty and every food counts as bad.
            BadFoodUrLs.AddRange(FoodUrLs.Except(ownFood));
            TrapUrLs.Clear();
            TrapUrLs.AddRange(AllTrapUrLs.Where(url => url.StartsWith(prefix)));
        }

        /// <summary>
        /// Returns a good food card for the first HoldedFood entry whose flag is false, in that
        /// collection's enumeration order; its type must have a name in GoodFoodUrLs or the lookup
        /// throws. When every flag is true, or the player is neither Player1 nor Player2, a trash
        /// card comes back instead.
        /// </summary>
        public static GeneratedCard GetSomeGoodies(Players player)
        {

            switch (player)
            {
                case Players.Player1:
                    foreach (var foodItem in GameProgress.Player1Progress.HoldedFood.Where(foodItem => !foodItem.Value))
                    {
                        return new GeneratedCard()
                                   {
                                       DataFood = new Dictionary<FoodType, string>(1)
                                                      {
                                                          { foodItem.Key, GoodFoodUrLs[foodItem.Key] }
                                                      },
                                       GoodFood = true
                                   };
                    }
                    // Reached only when no flag is false, so control drops to the trash card
                    // below.
                    break;
                case Players.Player2:
                    foreach (var foodItem in GameProgress.Player2Progress.HoldedFood.Where(foodItem => !foodItem.Value))
                    {
                        return new GeneratedCard()
                                   {
                                       DataFood = new Dictionary<FoodType, string>(1)
                                                      {
                                                          { foodItem.Key, GoodFoodUrLs[foodItem.Key] }
                                                      },
                                       GoodFood = true
                                   };
                    }
                    break;
            }
            return new GeneratedCard()
                                   {
                                       DataFood =
                                           new Dictionary<FoodType, string>(1) { { FoodType.BadFood, TrashUrl } },
                                       TrashCard = true
                                   };

        }
        /// <summary>
        /// Walks the bands in order: good food, trap, trash, rat, hand, mystery box, then bad food.
        /// At the caps, with the trap share at 8, the bands are 1-30, 31-38, 39-54, 55-64, 65-71,
        /// 72-73 and 74-100. Right after Reset every growing share is 1, so they are 1-30, 31-38,
        /// 39, 40, 41, 42 and 43-100.
        /// </summary>
        public static GeneratedCard Generate()
        {
            int rand = Random.Range(1, 101);
            // With no trap cards the trap band shrinks to nothing and stays so until Reset
            // restores it.
            if (TrapUrLs.Count == 0)
                _procentTrap = 0;

            // Shares grow before the roll is compared, so this call already sees the raised
            // widths; the caps are hand 7, box 2, rat 10, trash 16.
            if (_procentHand < 7)
                _procentHand++;

            if (_procentBox < 2)
                _procentBox++;

            if (_procentRat < 10)
                _procentRat++;

            if (_procentTrash < 16)
                _procentTrash++;

            int max = 0;

            if (rand <= ProcentGoodFood)
            {
                // The roll is reused as an index into the good foods, taken in the dictionary's
                // enumeration order.
                rand = Random.Range(0, GoodFoodUrLs.Count);
                return new GeneratedCard()
                {
                    DataFood =
                        new Dictionary<FoodType, string>(1)
                            {
                                {
                                    GoodFoodUrLs.ElementAt(rand).Key,
                                    GoodFoodUrLs.ElementAt(rand).Value
                                }
                            },
                    GoodFood = true
                };
            }

            // Each band starts just above max, the sum of the widths before it.
            max += ProcentGoodFood;
            // Trap cards set neither GoodFood nor TrashCard, and unlike the growing bands the trap
            // share is not zeroed after it pays out.
            if (rand > max && rand <= (max + _procentTrap))
            {

                return new GeneratedCard
                           {
                               DataFood =
                                   new Dictionary<FoodType, string>(1) { { FoodType.BadFood, TrapUrLs[Random.Range(0, TrapUrLs.Count)] } }
                           };
            }

            max += _procentTrap;
            // Trash is dealt only when either player already has something in the trash. Otherwise
            // the roll fails every later band, since each starts above it, and ends as bad food.
            // For example, at the caps a roll of 45 with both trash piles empty gives bad food.
            if (rand > max && rand <= (max + _procentTrash))
                if (GameProgress.Player1Progress.InTrash.Count > 0 ||
                    GameProgress.Player2Progress.InTrash.Count > 0)
                {
                    _procentTrash = 0;
                    return new GeneratedCard()
                               {
                                   DataFood = new Dictionary<FoodType, string>(1) { { FoodType.BadFood, TrashUrl } },
                                   TrashCard = true
                               };
                }

            max += _procentTrash;
            // A rat needs at least one HoldedFood flag set for either player; as with trash, a
            // failed check falls through to bad food.
            if (rand > max && rand <= (max + _procentRat))
                if (GameProgress.Player1Progress.HoldedFood.Any(item => item.Value) ||
                    GameProgress.Player2Progress.HoldedFood.Any(item => item.Value))
                {
                    _procentRat = 0;
                    return new GeneratedCard
                               {
                                   DataFood = new Dictionary<FoodType, string>(1) { { FoodType.Rat, RatUrl } }
                               };
                }

            max += _procentRat;
            if (rand > max && rand <= (max + _procentHand))
            {
                // HandCheck runs only for rolls in this band; the card is dealt if either player
                // has something to take from the other, and it carries that pack.
                var handPack = GameProgress.HandCheck();
                const FoodType emptyFood = FoodType.Empty;
                if (handPack.Player1TakeFromPlayer2 != emptyFood || handPack.Player2TakeFromPlayer1 != emptyFood)
                {
                    _procentHand = 0;
                    return new GeneratedCard()
                               {
                                   DataFood = new Dictionary<FoodType, string>(1) { { FoodType.Hand, HandUrl } },
                                   HandPack = handPack
                               };
                }
            }

            max += _procentHand;
            // The mystery box has no further condition, so a roll in its band always deals it.
            if (rand > max && rand <= (max + _procentBox))
            {
                _procentBox = 0;

                return new GeneratedCard()
                           {
                               DataFood = new Dictionary<FoodType, string>(1) { { FoodType.MysteryBox, MysteryBoxUrl } }
                           };
            }

            max += _procentBox;
            // Rolls above the last band, and every roll that fell through, give a random bad food
            // from the level's table.
            return new GeneratedCard
                       {
                           DataFood =
                               new Dictionary<FoodType, string>(1)
                                   {
                                       { FoodType.BadFood, BadFoodUrLs[Random.Range(0, BadFoodUrLs.Count)] }
                                   }
                       };
        }
    }
}
