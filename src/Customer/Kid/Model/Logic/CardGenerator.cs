using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Model;
using Common.Pack;
using UnityEngine;

namespace Customer.Kid.Model.Logic
{
    /// <summary>
    /// Builds each dealt card as the Slob's generator does, from a roll of 1 to 100 split into
    /// bands: good food 30, then trash, rat and box, with bad food taking whatever is left. The
    /// Kid's Game fills the next empty slot from any good-food card and has no hand rule, so there
    /// is one good food and no hand or trap card.
    /// </summary>
    public static class CardGenerator
    {
        const string TrashUrl = "Trash";
        const string RatUrl = "Rat";
        const string MysteryBoxUrl = "MysteryBox";

        const int ProcentGoodFood = 30;

        /// <summary>
        /// The Kid's own food is good food; every other customer's food is bad food.
        /// </summary>
        readonly static string GoodFoodUrl = Slob.Model.Logic.CardGenerator.FoodUrLs.First(url => url.StartsWith("Kid_"));

        readonly static List<string> BadFoodUrLs =
            Slob.Model.Logic.CardGenerator.FoodUrLs.Where(url => !url.StartsWith("Kid_")).ToList();

        /// <summary>
        /// Trash, rat and box shares grow by one per dealt card up to their caps (16, 10, 2) and
        /// drop to zero when that card is dealt.
        /// </summary>
        static int _procentTrash,
            _procentRat,
            _procentBox;

        public static void Reset()
        {
            _procentBox = 0;
            _procentRat = 0;
            _procentTrash = 0;
        }

        /// <summary>
        /// The good food while the player still misses a slot, else a trash card.
        /// </summary>
        public static GeneratedCard GetSomeGoodies(Players player)
        {
            var progress = player == Players.Player1 ? GameProgress.Player1Progress : GameProgress.Player2Progress;
            return progress.HoldedFood.Any(foodItem => !foodItem.Value) ? GoodFood() : TrashCard();
        }

        public static GeneratedCard Generate()
        {
            int rand = Random.Range(1, 101);

            if (_procentBox < 2)
                _procentBox++;

            if (_procentRat < 10)
                _procentRat++;

            if (_procentTrash < 16)
                _procentTrash++;

            if (rand <= ProcentGoodFood)
                return GoodFood();

            int max = ProcentGoodFood;
            // A trash card needs something in either player's trash; otherwise the roll falls
            // through to bad food.
            if (rand > max && rand <= (max + _procentTrash))
                if (GameProgress.Player1Progress.InTrash.Count > 0 ||
                    GameProgress.Player2Progress.InTrash.Count > 0)
                {
                    _procentTrash = 0;
                    return TrashCard();
                }

            max += _procentTrash;
            // A rat needs at least one player to hold some food.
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
            if (rand > max && rand <= (max + _procentBox))
            {
                _procentBox = 0;
                return new GeneratedCard
                           {
                               DataFood = new Dictionary<FoodType, string>(1) { { FoodType.MysteryBox, MysteryBoxUrl } }
                           };
            }

            return new GeneratedCard
                       {
                           DataFood = new Dictionary<FoodType, string>(1)
                                          {
                                              { FoodType.BadFood, BadFoodUrLs[Random.Range(0, BadFoodUrLs.Count)] }
                                          }
                       };
        }

        static GeneratedCard GoodFood()
        {
            return new GeneratedCard
                       {
                           DataFood = new Dictionary<FoodType, string>(1) { { FoodType.Food1, GoodFoodUrl } },
                           GoodFood = true
                       };
        }

        static GeneratedCard TrashCard()
        {
            return new GeneratedCard
                       {
                           DataFood = new Dictionary<FoodType, string>(1) { { FoodType.BadFood, TrashUrl } },
                           TrashCard = true
                       };
        }
    }
}
