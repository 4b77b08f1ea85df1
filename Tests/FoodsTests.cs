/*
 * Deals 3000 cards on the Clown level and 3000 more after loading the Slob level, then sorts them
 * into good and bad. On Clown, the good foods are only Clown's three, in slot order, and no bad
 * card is a Clown food or the Slob trap. On Slob, the good foods are Slob's own three, and the bad
 * ones include the trap and Clown foods, with 17 distinct names in all.
 */
using System.Linq;
using Common.Model;
using UnityEngine;
using Xunit;
using static Play;
using CardGenerator = Customer.Slob.Model.Logic.CardGenerator;

public class FoodsTests
{
    [Fact]
    public void A_level_on_the_Slobs_module_deals_its_own_foods_and_the_Slob_its_own_and_its_trap_again()
    {
        Level("Clown");
        var cards = Enumerable.Range(0, 3000).Select(_ => CardGenerator.Generate()).ToList();
        Assert.Equal(new[] { (FoodType.Food1, "Clown_Poo"), (FoodType.Food2, "Clown_Underwear"), (FoodType.Food3, "Clown_JarOfSpiders") },
            cards.Where(c => c.GoodFood).Select(c => (c.Food(), c.Name())).Distinct().OrderBy(food => food.Item1));
        var bad = cards.Where(c => c.Food() == FoodType.BadFood).Select(c => c.Name()).Distinct().ToList();
        Assert.DoesNotContain(bad, name => name.StartsWith("Clown_") || name == "Slob_TRAP_1");
        Assert.Contains("Slob_MilkShake", bad);

        Application.LoadLevel("Slob");
        // Two frames let the loaded Slob level build and start before the new deal.
        Host.Frame();
        Host.Frame();
        cards = Enumerable.Range(0, 3000).Select(_ => CardGenerator.Generate()).ToList();
        Assert.Equal(new[] { "Slob_MilkShake", "Slob_Cheese", "Slob_FriedChicken" },
            cards.Where(c => c.GoodFood).OrderBy(c => c.Food()).Select(c => c.Name()).Distinct());
        bad = cards.Where(c => c.Food() == FoodType.BadFood).Select(c => c.Name()).Distinct().ToList();
        Assert.Contains("Slob_TRAP_1", bad);
        Assert.Contains("Clown_Poo", bad);
        Assert.Equal(17, bad.Count);
    }
}
