/*
 * Tests the Kid level's press rules: good food fills slots, bad food goes to the trash, trash
 * cards empty it, and the rat takes food. Each test starts a fresh Kid level, waits through Deal
 * for a card of the wanted kind, and touches a player's half. It then reads the GameProgress
 * players and the ViewMessage events.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Model;
using Common.Pack;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The rules of a press in the Kid's own Game, dealt and pressed through the Kid level as the
/// Player builds it.
/// </summary>
public class KidRulesTests
{
    [Fact]
    public void Any_good_food_fills_the_next_empty_slot_and_the_third_wins()
    {
        Level("Kid");
        var held = new List<FoodType>();
        // Each round player 1 presses first and player 2 second, so player 1 takes each good card.
        for (var slot = 0; slot < 3; slot++)
        {
            Deal(c => c.GoodFood);
            Touch(Players.Player1);
            Touch(Players.Player2);
            held.Add(Progress(Players.Player1).HoldedFood.Single(f => f.Value && !held.Contains(f.Key)).Key);
        }

        // Slots fill from Food3 down to Food1, whatever the card's own food.
        Assert.Equal(new[] { FoodType.Food3, FoodType.Food2, FoodType.Food1 }, held);
        // Player 2 is too late twice; the third round ends with player 1's win.
        Assert.Equal(2, Messages(Players.Player2).Count(m => m == MessTypes.TooLate));
        Assert.Equal(MessTypes.YouWon, Messages(Players.Player1).Last());
        Assert.Equal(new[] { Common.Model.Customer.Kid }, Progress(Players.Player1).CustomersDone);
        // No dealt card carried a HandPack during these rounds.
        Assert.DoesNotContain(Events, e => e.Data is GeneratedCard card && card.HandPack != null);
    }

    [Fact]
    public void Bad_food_goes_to_the_trash_and_the_fourth_loses_the_level()
    {
        Level("Kid");
        Deal(c => c.Food() == FoodType.BadFood && !c.TrashCard);
        Touch(Players.Player2);
        // A bad-food press shows Trash and adds one item to the trash.
        Assert.Equal(MessTypes.Trash, Messages(Players.Player2).Last());
        Assert.Single(Progress(Players.Player2).InTrash);

        // Two more items make three, so the next bad press is the fourth; it loses, and player 1
        // is credited with the Kid.
        Progress(Players.Player2).InTrash.AddRange(new[] { "Clown_Poo", "Slob_Cheese" });
        Deal(c => c.Food() == FoodType.BadFood && !c.TrashCard);
        Touch(Players.Player2);
        Assert.Equal(MessTypes.ToManyTrash, Messages(Players.Player2).Last());
        Assert.Equal(new[] { Common.Model.Customer.Kid }, Progress(Players.Player1).CustomersDone);
    }

    [Fact]
    public void A_trash_card_clears_the_trash_or_fails_and_the_rat_takes_the_last_held_food()
    {
        Level("Kid");
        // Player 1 starts with one trash item and Food1 and Food2 held.
        Progress(Players.Player1).InTrash.Add("Clown_Poo");
        Progress(Players.Player1).HoldedFood[FoodType.Food1] = true;
        Progress(Players.Player1).HoldedFood[FoodType.Food2] = true;
        Deal(c => c.GoodFood);
        Touch(Players.Player1);
        // Player 1's press on the good card shows the Warning message.
        Assert.True(Visible("Main/Player1MessArea/Warning"));

        Deal(c => c.TrashCard);
        // The count taken here keeps earlier messages out of the next check.
        var since = Events.Count;
        Touch(Players.Player2);
        // Player 2 has nothing in the trash, so the trash card fails.
        Assert.Equal(new[] { MessTypes.YouFailed }, Messages(Players.Player2, since));

        Deal(c => c.Food() == FoodType.Rat);
        Touch(Players.Player2);
        Host.Wait(0.6f);
        Assert.NotEqual(0, Printed("sound Rat"));
        // The rat takes Food3, the last slot player 1 filled, and leaves Food2.
        Assert.False(Progress(Players.Player1).HoldedFood[FoodType.Food3]);
        Assert.True(Progress(Players.Player1).HoldedFood[FoodType.Food2]);

        Deal(c => c.TrashCard);
        Touch(Players.Player1);
        Assert.Empty(Progress(Players.Player1).InTrash);
        // Player 1's trash card empties the trash with Good, and the level goes on.
        Assert.Equal(MessTypes.Good, Messages(Players.Player1).Last());
        Assert.Empty(Progress(Players.Player1).CustomersDone);
    }
}
