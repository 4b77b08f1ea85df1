using System.Linq;
using Common.EventSystem.Streams;
using Common.Model;
using Common.Pack;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The rules of a press in the Slob's Game, which five levels run on, dealt and pressed through the
/// Slob level as the Player builds it: controller, proxies, Game and View.
/// </summary>
public class SlobRulesTests
{
    [Fact]
    public void A_needed_food_goes_to_the_first_presser_and_its_check_shows()
    {
        Level("Slob");
        var card = Deal(c => c.GoodFood);
        // Events seen so far are counted so the later message checks look only at what these two
        // presses produce.
        var since = Events.Count;

        // Player1 presses first, so Player1 gets the food and Player2's press arrives too late.
        Touch(Players.Player1);
        Touch(Players.Player2);
        // The check image is asserted only after this 0.8 second wait.
        Host.Wait(0.8f);

        Assert.True(Progress(Players.Player1).HoldedFood[card.Food()]);
        Assert.False(Progress(Players.Player2).HoldedFood[card.Food()]);
        Assert.Equal(new[] { MessTypes.YouFailed }, Messages(Players.Player1, since));
        Assert.Equal(new[] { MessTypes.TooLate }, Messages(Players.Player2, since));
        Assert.NotEqual(0, Printed("sound Success"));
        // The check object is named "Check" plus the food's numeric enum value.
        Assert.True(Visible("Main/Player1Checks/Check" + (int)card.Food()));
        Assert.False(Visible("Main/Player2Checks/Check" + (int)card.Food()));
    }

    [Fact]
    public void The_full_set_with_no_trash_wins_the_level_and_the_end_screen_follows()
    {
        Level("Slob");
        Progress(Players.Player2).HoldedFood[FoodType.Food1] = true;
        Progress(Players.Player2).HoldedFood[FoodType.Food2] = true;
        // Player2 already holds Food1 and Food2, so a good Food3 completes the set with an empty
        // trash.
        Deal(c => c.GoodFood && c.Food() == FoodType.Food3);

        Touch(Players.Player2);

        Assert.Equal(MessTypes.YouWon, Messages(Players.Player2).Last());
        Assert.NotEqual(0, Printed("sound Served"));
        Assert.Equal(new[] { Common.Model.Customer.Slob }, Progress(Players.Player2).CustomersDone);
        Assert.True(Progress(Players.Player2).LastWon);
        // Together these waits pin the end delay: the scene is still Slob at 2.9 seconds and
        // EndScreen by 3.1 seconds.
        Host.Wait(2.9f);
        Assert.Equal("Slob", Application.loadedLevelName);
        Host.Wait(0.2f);
        Assert.Equal("EndScreen", Application.loadedLevelName);
    }

    [Fact]
    public void Bad_food_and_food_already_held_go_to_the_trash_and_the_fourth_loses_the_level()
    {
        Level("Slob");
        var bad = Deal(c => c.Food() == FoodType.BadFood && !c.TrashCard);
        Touch(Players.Player1);
        Host.Wait(0.5f);
        Assert.Equal(MessTypes.Trash, Messages(Players.Player1).Last());
        Assert.NotEqual(0, Printed("sound Wrong"));
        // The first trashed card shows under the card's name with the suffix "_1".
        Assert.True(Visible("Main/Player1TrashArea/" + bad.Name() + "_1"));

        Progress(Players.Player1).HoldedFood[FoodType.Food1] = true;
        Deal(c => c.GoodFood && c.Food() == FoodType.Food1);
        Touch(Players.Player1);
        Assert.Equal(MessTypes.AlreadyHave, Messages(Players.Player1).Last());
        Assert.Equal(2, Progress(Players.Player1).InTrash.Count);

        // A third trash entry is added by hand, so the next bad press is the fourth and loses.
        Progress(Players.Player1).InTrash.Add("Clown_Poo");
        Deal(c => c.Food() == FoodType.BadFood && !c.TrashCard);
        Touch(Players.Player1);
        Assert.Equal(MessTypes.ToManyTrash, Messages(Players.Player1).Last());
        Assert.NotEqual(0, Printed("sound Loser"));
        // Losing by too much trash records the level as won by the other player.
        Assert.Equal(new[] { Common.Model.Customer.Slob }, Progress(Players.Player2).CustomersDone);
        Assert.Empty(Progress(Players.Player1).CustomersDone);
    }

    [Fact]
    public void The_full_set_with_trash_warns_and_a_trash_card_clears_it_and_wins()
    {
        Level("Slob");
        Progress(Players.Player1).HoldedFood[FoodType.Food1] = true;
        Progress(Players.Player1).HoldedFood[FoodType.Food2] = true;
        Progress(Players.Player1).InTrash.Add("Clown_Poo");
        Deal(c => c.GoodFood && c.Food() == FoodType.Food3);
        Touch(Players.Player1);
        // A full set with trash held shows a warning and does not win yet.
        Assert.True(Visible("Main/Player1MessArea/Warning"));

        Deal(c => c.TrashCard);
        var since = Events.Count;
        // Player2 presses first and takes this trash card, so Player1 is too late.
        Touch(Players.Player2);
        Touch(Players.Player1);
        Assert.Equal(new[] { MessTypes.YouFailed }, Messages(Players.Player2, since));
        Assert.Equal(new[] { MessTypes.TooLate }, Messages(Players.Player1, since));

        Deal(c => c.TrashCard);
        // This trash card empties Player1's trash, and the set that is already full then wins.
        Touch(Players.Player1);
        Assert.Empty(Progress(Players.Player1).InTrash);
        Assert.NotEqual(0, Printed("sound UnTrash"));
        Assert.Equal(MessTypes.YouWon, Messages(Players.Player1).Last());
        Assert.False(Visible("Main/Player1MessArea/Warning"));
        Assert.Equal(new[] { Common.Model.Customer.Slob }, Progress(Players.Player1).CustomersDone);
    }

    [Fact]
    public void The_rat_takes_the_other_players_last_held_food()
    {
        Level("Slob");
        Progress(Players.Player2).HoldedFood[FoodType.Food1] = true;
        Progress(Players.Player2).HoldedFood[FoodType.Food3] = true;
        Deal(c => c.Food() == FoodType.Rat);
        // The rat message arrives when the card is dealt, before anyone presses.
        Assert.Equal(MessTypes.RatAppears, Messages(Players.Player1).Last());

        Touch(Players.Player1);
        Host.Wait(0.6f);

        Assert.True(Progress(Players.Player2).HoldedFood[FoodType.Food1]);
        // Only Food3, the later of Player2's two held foods, is taken.
        Assert.False(Progress(Players.Player2).HoldedFood[FoodType.Food3]);
        Assert.Equal(MessTypes.YouFailed, Messages(Players.Player1).Last());
        Assert.NotEqual(0, Printed("sound Rat"));
    }

    [Fact]
    public void The_hand_takes_a_food_from_the_other_player_and_then_checks_the_win()
    {
        Level("Robber");
        Progress(Players.Player1).HoldedFood[FoodType.Food2] = true;
        Progress(Players.Player1).HoldedFood[FoodType.Food3] = true;
        Progress(Players.Player2).HoldedFood[FoodType.Food1] = true;
        Deal(c => c.HandPack != null);

        Touch(Players.Player1);
        Assert.True(Progress(Players.Player1).HoldedFood[FoodType.Food1]);
        Assert.False(Progress(Players.Player2).HoldedFood[FoodType.Food1]);
        Assert.NotEqual(0, Printed("sound HandAction"));
        // The win is not checked at the moment of the steal; it comes within 3.2 seconds.
        Assert.Empty(Progress(Players.Player1).CustomersDone);

        Host.Wait(3.2f);
        Assert.Equal(MessTypes.YouWon, Messages(Players.Player1).Last());
        Assert.Equal(new[] { Common.Model.Customer.Robber }, Progress(Players.Player1).CustomersDone);
    }
}
