/*
 * Tests the shared code directly. It covers the event dispatcher's listener order, failures and
 * removal, and the game stream's event aliases. It also covers HandCheck's choice of food,
 * RandomizeList, the SetTimer coroutine and the Sounds calls. The SetTimer and Sounds tests use
 * Start to get a running scene and a fresh output capture; the HandCheck test rebuilds the
 * GameProgress statics by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.EventSystem;
using Common.EventSystem.Streams;
using Common.Model;
using Common.Pack;
using Common.Utils;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The shared parts the game rests on, through their public calls.</summary>
public class SharedPartsTests
{
    [Fact]
    public void The_dispatcher_runs_global_then_typed_listeners_past_a_failing_one_until_removed()
    {
        var dispatcher = new EventDispatcher();
        var calls = new List<string>();
        EventCallback failing = e => throw new InvalidOperationException();
        EventCallback typed = e => calls.Add("typed " + e.Type);
        dispatcher.AddGlobalListener(failing);
        dispatcher.AddGlobalListener(e => calls.Add("global " + e.Type));
        dispatcher.AddEventListener("a", failing);
        dispatcher.AddEventListener("a", typed);

        // The throwing listeners do not stop the dispatch: global listeners run before typed ones,
        // and "b" reaches only the global one.
        dispatcher.DispatchEvent(new BaseEvent("a", null));
        dispatcher.DispatchEvent(new BaseEvent("b", null));
        dispatcher.RemoveEventListener("a", failing);
        // Removing one listener of "a" leaves the other, so "a" still has listeners.
        Assert.True(dispatcher.HasEventListener("a"));
        dispatcher.RemoveEventListener("a", typed);
        dispatcher.DispatchEvent(new BaseEvent("a", null));

        Assert.Equal(new[] { "global a", "typed a", "global b", "global a" }, calls);
        Assert.False(dispatcher.HasEventListener("a"));

        EventCallback once = null;
        // A listener removing itself during a dispatch does not stop the listeners after it that
        // time, and it is gone on the next dispatch.
        once = e => { calls.Add("once"); dispatcher.RemoveEventListener("c", once); };
        dispatcher.AddEventListener("c", once);
        dispatcher.AddEventListener("c", typed);
        dispatcher.DispatchEvent(new BaseEvent("c", null));
        dispatcher.DispatchEvent(new BaseEvent("c", null));
        // Skip(4) passes the four calls from the first part.
        Assert.Equal(new[] { "global c", "once", "typed c", "global c", "typed c" }, calls.Skip(4));
    }

    [Fact]
    public void The_game_stream_carries_a_payload_to_a_listener_under_any_name_of_its_event()
    {
        var received = new List<object>();
        EventCallback listener = e => received.Add(((StreamEvent)e).Data);
        // MESSAGE, MessToPlayer and ViewMessage all act as one event here. A listener added under
        // MESSAGE gets a MessToPlayer dispatch, and removing it under ViewMessage stops the later
        // MESSAGE one.
        GameStream.AddEventListener(GameStreamEvent.MESSAGE, listener);

        GameStream.DispatchEvent(GameStreamEvent.MessToPlayer, Players.Player2);
        GameStream.RemoveEventListener(GameStreamEvent.ViewMessage, listener);
        GameStream.DispatchEvent(GameStreamEvent.MESSAGE, Players.Player1);

        Assert.Equal(new object[] { Players.Player2 }, received);
        Assert.False(GameStream.HasEventListener(GameStreamEvent.ViewMessage));
    }

    [Fact]
    public void HandCheck_names_the_last_food_each_player_holds_and_the_other_lacks()
    {
        foreach (var player in new[] { GameProgress.Player1Progress, GameProgress.Player2Progress })
        {
            // The three slots are rebuilt, all false, so no earlier test's holdings remain.
            player.HoldedFood.Clear();
            foreach (var food in new[] { FoodType.Food1, FoodType.Food2, FoodType.Food3 }) player.HoldedFood.Add(food, false);
        }
        GameProgress.Player1Progress.HoldedFood[FoodType.Food1] = true;
        GameProgress.Player2Progress.HoldedFood[FoodType.Food2] = true;
        GameProgress.Player2Progress.HoldedFood[FoodType.Food3] = true;

        // Player 1 holds Food1 and player 2 holds Food2 and Food3. Player 1 would take Food3, the
        // last one player 2 holds that player 1 lacks, and player 2 would take Food1.
        var hand = GameProgress.HandCheck();
        Assert.Equal(FoodType.Food3, hand.Player1TakeFromPlayer2);
        Assert.Equal(FoodType.Food1, hand.Player2TakeFromPlayer1);

        GameProgress.Player2Progress.HoldedFood[FoodType.Food1] = true;
        GameProgress.Player1Progress.HoldedFood[FoodType.Food2] = true;
        GameProgress.Player1Progress.HoldedFood[FoodType.Food3] = true;
        hand = GameProgress.HandCheck();
        // Once both hold all three slots, neither has anything to take, so both are Empty.
        Assert.Equal(FoodType.Empty, hand.Player1TakeFromPlayer2);
        Assert.Equal(FoodType.Empty, hand.Player2TakeFromPlayer1);
    }

    [Fact]
    public void RandomizeList_gives_a_new_shuffle_of_the_same_items()
    {
        var items = Enumerable.Range(1, 20).ToList();
        // Five shuffles of 1 to 20: each holds the same items, at least one differs in order, and
        // the source list stays unchanged.
        var shuffles = Enumerable.Range(0, 5).Select(_ => Utils.RandomizeList(items)).ToList();

        Assert.All(shuffles, shuffle => Assert.Equal(items, shuffle.OrderBy(i => i)));
        Assert.Contains(shuffles, shuffle => !shuffle.SequenceEqual(items));
        Assert.Equal(Enumerable.Range(1, 20), items);
    }

    [Fact]
    public void SetTimer_calls_back_once_its_time_has_passed()
    {
        Start();
        var fired = 0;
        new GameObject("Timer").AddComponent<MonoBehaviour>().StartCoroutine(Utils.SetTimer(1f, () => fired++));

        // The callback has not run at 0.9 seconds and has run once at 1.1.
        Host.Wait(0.9f);
        Assert.Equal(0, fired);
        Host.Wait(0.2f);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void Sounds_play_by_name_warn_on_an_unknown_one_and_do_not_restart_the_playing_track()
    {
        Start();
        GameProgress.Sounds.PlaySound("Tap");
        GameProgress.Sounds.PlaySound("Nothing");
        GameProgress.Sounds.PlayTrack("Game");
        GameProgress.Sounds.PlayTrack("Game");
        GameProgress.Sounds.PlayTrack("MainMenu");
        Assert.Throws<KeyNotFoundException>(() => GameProgress.Sounds.PlayTrack("Nothing"));

        // The first printed line is the Intro's scene line, so it is skipped. The unknown sound
        // prints an error line, and the repeated "Game" track prints nothing.
        var printed = Out.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(1);
        Assert.Equal(new[] { "sound Tap", "- PlaySound Error: Nothing gived exception clip", "music Game", "music MainMenu" }, printed);
    }
}
