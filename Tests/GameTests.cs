/*
 * Plays whole scenarios through Play's helpers: start and the persistent progress, the Intro lever
 * and delayed dealing, pressing cards, mystery-box duels, leaving by lever or Escape, and both
 * end-screen outcomes. Each test begins with Start or Level, which resets Host and the recorded
 * output and events. Assertions read the printed lines, the recorded game-stream events, the
 * visible sprite paths and the GameProgress statics.
 */
using System;
using System.Linq;
using Common;
using Common.EventSystem.Streams;
using Common.Model;
using Common.Pack;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>What the players do in the game, each run from the Player's scenes, frames and touches.</summary>
public class GameTests
{
    /// <summary>
    /// Looks at every event recorded since the last Events.Clear, so tests clear Events before
    /// waiting for a new deal.
    /// </summary>
    static bool Dealt()
    {
        return Events.Any(e => (GameStreamEvent)e.Type == GameStreamEvent.CreateCard);
    }

    /// <summary>
    /// Single throws if no object, or more than one, has that path.
    /// </summary>
    static GameObject Find(string path)
    {
        return Host.All.Single(go => Host.Path(go) == path);
    }

    [Fact]
    public void Start_opens_the_Intro_with_one_persistent_progress_cleared_and_the_camera_fitted()
    {
        // The progress is filled before Start so the test can check that Start empties it.
        GameProgress.Player1Progress.CustomersDone.Add(Common.Model.Customer.Slob);
        Start();

        Assert.Equal("Intro", Application.loadedLevelName);
        Assert.Equal("__GameProgress", GameObject.FindGameObjectWithTag("GameProgress").name);
        Assert.Empty(GameProgress.Player1Progress.CustomersDone);
        // One entry per customer, all unplayed.
        Assert.Equal(7, GameProgress.LevelsPlayed.Count);
        Assert.DoesNotContain(true, GameProgress.LevelsPlayed.Values);
        Assert.Equal(400f, UnityEngine.Camera.main.orthographicSize);

        var progress = GameObject.FindGameObjectWithTag("GameProgress");
        Application.LoadLevel("Slob");
        Host.Frame();
        GameProgress.ToMainMenu();
        Host.Frame();
        Assert.Same(progress, GameObject.FindGameObjectWithTag("GameProgress"));
        // The main-menu track is printed exactly once by this point.
        Assert.Equal(1, Printed("music MainMenu"));
        Assert.Equal(417f, UnityEngine.Camera.main.orthographicSize);
    }

    [Fact]
    public void A_touch_on_the_Intro_lever_starts_an_unplayed_customer_and_later_levels_start_sooner()
    {
        Start();
        Touch(Players.Player1);
        var first = Application.loadedLevelName;
        Assert.True(GameProgress.LevelsPlayed[Enum.Parse<Common.Model.Customer>(first)]);
        Assert.Equal(1, Printed("music Game"));
        Host.Frame();
        Assert.True(Visible("Main/Player1MessArea/Intro"));
        // On the first level a card comes between 3.9 and 4.1 seconds, matching the 4-second
        // TimeDelayStartAction that Start sets.
        Host.Wait(3.9f);
        Assert.False(Dealt());
        Host.Wait(0.2f);
        Assert.True(Dealt());

        GameProgress.LoadRandomCustomer();
        Host.Frame();
        Host.Frame();
        // Clearing after the load keeps the first level's deals out of the next Dealt checks.
        Events.Clear();
        Assert.NotEqual(first, Application.loadedLevelName);
        Assert.False(Visible("Main/Player1MessArea/Intro"));
        // The second level deals between 1.9 and 2.1 seconds, sooner than the first.
        Host.Wait(1.9f);
        Assert.False(Dealt());
        Host.Wait(0.2f);
        Assert.True(Dealt());
    }

    [Theory]
    [InlineData("Clown")]
    [InlineData("Family")]
    [InlineData("Kid")]
    [InlineData("MovieStar")]
    [InlineData("Robber")]
    [InlineData("Slob")]
    [InlineData("WarHero")]
    public void A_level_deals_both_players_the_same_card_with_its_own_foods_as_good_food(string customer)
    {
        Level(customer);
        var card = Deal(c => true);
        Assert.True(Visible("Main/Player1Area/" + card.Name()));
        Assert.True(Visible("Main/Player2Area/" + card.Name()));
        // After the first card, the next one comes between 1.5 and 2 seconds later.
        Host.Wait(1.5f);
        Events.Clear();
        Host.Wait(0.5f);
        Assert.True(Dealt());

        // Looks for a plain bad-food card, leaving out trash cards and the Slob trap.
        var bad = Deal(c => c.Food() == FoodType.BadFood && !c.TrashCard && c.Name() != "Slob_TRAP_1");
        Assert.False(bad.Name().StartsWith(customer + "_"));
        var good = Deal(c => c.GoodFood);
        Assert.StartsWith(customer + "_", good.Name());
        // Player 2 presses the good card; that press sounds Tap and Success once each and fills
        // exactly one held slot.
        Touch(Players.Player2);
        Assert.Equal(1, Printed("sound Tap"));
        Assert.Equal(1, Printed("sound Success"));
        Assert.Single(Progress(Players.Player2).HoldedFood, food => food.Value);
    }

    [Theory]
    [InlineData("Slob", "Slob_MilkShake", FoodType.Food1)]
    [InlineData("Kid", "Kid_Jelly", FoodType.Food3)]
    public void A_mystery_box_press_starts_a_duel_that_more_taps_win_and_equal_taps_draw(string customer, string prize, FoodType slot)
    {
        Level(customer);
        Deal(c => c.Food() == FoodType.MysteryBox);
        // Pressing the box sounds MysteryBox and shows the countdown from "3".
        Touch(Players.Player2);
        Assert.Equal(1, Printed("sound MysteryBox"));
        Assert.True(Visible("Main/Player1Area/MysteryBox/Countdown/3"));
        // After 3.1 seconds the countdown is gone and taps count.
        Host.Wait(3.1f);
        Assert.False(Visible("Main/Player1Area/MysteryBox/Countdown/1"));

        // Two taps against one: player 1 wins, the prize shows in player 1's area, player 2 gets
        // TooLate, and a second later the prize's slot is held.
        Touch(Players.Player1);
        Touch(Players.Player1);
        Touch(Players.Player2);
        Assert.Equal(3, Printed("sound TapMysteryBox"));
        Assert.True(Visible("Main/Player1Area/MysteryBox/Taps/2(Clone)"));
        Host.Wait(4.9f);
        Assert.True(Visible("Main/Player1Area/" + prize));
        Assert.Equal(MessTypes.TooLate, Messages(Players.Player2).Last());
        Host.Wait(1f);
        Assert.True(Progress(Players.Player1).HoldedFood[slot]);
        Assert.Equal(1, Printed("sound Success"));
        // Waits for the next deal so the second box comes from a fresh card.
        Deal(c => true);

        Deal(c => c.Food() == FoodType.MysteryBox);
        Touch(Players.Player1);
        Host.Wait(3.1f);
        Touch(Players.Player1);
        Touch(Players.Player2);
        Host.Wait(5f);
        // One tap each draws, so both players see DeadHeat.
        Assert.Equal(MessTypes.DeadHeat, Messages(Players.Player1).Last());
        Assert.Equal(MessTypes.DeadHeat, Messages(Players.Player2).Last());
        Deal(c => true);
    }

    [Fact]
    public void The_main_menu_lever_and_Escape_go_back_to_the_Intro_with_progress_cleared()
    {
        Level("Slob");
        GameProgress.Player1Progress.CustomersDone.Add(Common.Model.Customer.Kid);
        // Set to 2 here to check that the lever resets it to 4.
        GameProgress.TimeDelayStartAction = 2f;
        // The test waits 1.1 seconds, then touches the middle of the screen, where the level's
        // lever collider is.
        Host.Wait(1.1f);
        Host.Touch(Screen.height / 2f);
        Host.Frame();
        Assert.Equal("Intro", Application.loadedLevelName);
        Assert.Empty(GameProgress.Player1Progress.CustomersDone);
        Assert.DoesNotContain(true, GameProgress.LevelsPlayed.Values);
        Assert.Equal(4f, GameProgress.TimeDelayStartAction);

        // Escape also returns to the Intro from a level and from the end screen.
        foreach (var scene in new[] { "Clown", "EndScreen" })
        {
            Application.LoadLevel(scene);
            Host.Frame();
            Host.Key(KeyCode.Escape);
            Host.Frame();
            Assert.Equal("Intro", Application.loadedLevelName);
        }
    }

    [Fact]
    public void The_end_screen_shows_results_and_served_customers_and_continues_to_an_unplayed_customer()
    {
        Start();
        // Player 1 won the last level with two customers served. Player 2 has one served and four
        // trash items, and the three served customers are marked as played.
        GameProgress.Player1Progress.LastWon = true;
        GameProgress.Player1Progress.CustomersDone.AddRange(new[] { Common.Model.Customer.Slob, Common.Model.Customer.Kid });
        GameProgress.Player2Progress.CustomersDone.Add(Common.Model.Customer.Clown);
        GameProgress.Player2Progress.InTrash.AddRange(new[] { "a", "b", "c", "d" });
        foreach (var played in new[] { "Slob", "Kid", "Clown" }) GameProgress.LevelsPlayed[Enum.Parse<Common.Model.Customer>(played)] = true;
        Application.LoadLevel("EndScreen");
        Host.Frame();
        Host.Wait(1f);

        var shown = Host.VisibleSprites().Select(path => path.Replace("EndScreenManager/", "")).ToList();
        // Player 1 sees WinnerByDefault and player 2 sees Loser. Two served leave prof3 and prof4
        // showing, and one served leaves prof2 to prof4.
        Assert.Equal(new[]
        {
            "Player1/Messages/WinnerByDefault", "Player1/EmptyProfiles/prof3", "Player1/EmptyProfiles/prof4",
            "Player1/CustomersProfile/Kid", "Player1/CustomersProfile/Slob",
            "Player2/Messages/Loser", "Player2/EmptyProfiles/prof2", "Player2/EmptyProfiles/prof3",
            "Player2/EmptyProfiles/prof4", "Player2/CustomersProfile/Clown", "Buttons/Continue"
        }.OrderBy(path => path), shown.OrderBy(path => path));
        // Portraits are laid out in the order the customers were served, Slob before Kid.
        Assert.True(Find("EndScreenManager/Player1/CustomersProfile/Slob").transform.localPosition.x <
                    Find("EndScreenManager/Player1/CustomersProfile/Kid").transform.localPosition.x);
        Assert.Equal(1, Printed("sound EndScreen"));

        Touch(Players.Player1);
        // Continue loads one of the four customers still unplayed.
        Assert.Contains(Application.loadedLevelName, new[] { "Family", "MovieStar", "Robber", "WarHero" });
    }

    [Fact]
    public void After_four_customers_the_end_screen_names_the_game_winner_and_goes_back_to_the_main_menu()
    {
        Start();
        // Four customers served by player 2 end the game.
        GameProgress.Player2Progress.LastWon = true;
        GameProgress.Player2Progress.CustomersDone.AddRange(new[]
        {
            Common.Model.Customer.Slob, Common.Model.Customer.Kid, Common.Model.Customer.Clown, Common.Model.Customer.Robber
        });
        Application.LoadLevel("EndScreen");
        Host.Frame();
        Host.Frame();

        Assert.True(Visible("EndScreenManager/Player2/Messages/YouWinTheGame"));
        Assert.True(Visible("EndScreenManager/Player1/Messages/Loser"));
        Assert.True(Visible("Buttons/MainMenu"));
        Assert.Equal(1, Printed("sound EndGame"));

        // The touch returns to the Intro and empties the winner's served list.
        Touch(Players.Player2);
        Assert.Equal("Intro", Application.loadedLevelName);
        Assert.Empty(GameProgress.Player2Progress.CustomersDone);
    }
}
