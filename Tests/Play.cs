using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Common;
using Common.EventSystem.Streams;
using Common.Model;
using Common.Pack;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the Player joins it: the Player's own scenes, its frames and touches, with no
/// standard input. What the stand-ins print and what the game stream carries are recorded.
/// </summary>
static class Play
{
    public static StringWriter Out = new StringWriter();
    public static readonly List<StreamEvent> Events = new List<StreamEvent>();

    static Play()
    {
        GameStream.AddGlobalListener(e => Events.Add((StreamEvent)e));
    }

    /// <summary>A new run on the Intro, with the statics the program starts with.</summary>
    public static void Start(int seed = 1)
    {
        Host.Reset();
        GameProgress.TimeDelayStartAction = 4f;
        typeof(GameProgress).GetField("_splashScreen", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        UnityEngine.Random.InitState(seed);
        Out = new StringWriter();
        Console.SetOut(Out);
        Events.Clear();
        Scenes.Register();
        Host.LoadFirst("Intro");
        Host.Frame();
    }

    /// <summary>A new run, on a customer's level, as the Intro lever loads it.</summary>
    public static void Level(string customer, int seed = 1)
    {
        Start(seed);
        Application.LoadLevel(customer);
        Host.Frame();
        Host.Frame();
    }

    public static void Touch(Players player)
    {
        Host.Touch(player == Players.Player1 ? 200 : 600);
        Host.Frame();
    }

    /// <summary>Frames until a dealt card fits; the card is then on screen and open to presses.</summary>
    public static GeneratedCard Deal(Func<GeneratedCard, bool> wanted)
    {
        for (var frame = 0; frame < 200000; frame++)
        {
            var count = Events.Count;
            Host.Frame();
            var card = Events.Skip(count).Where(e => (GameStreamEvent)e.Type == GameStreamEvent.CreateCard)
                .Select(e => (GeneratedCard)e.Data).FirstOrDefault();
            if (card != null && wanted(card)) return card;
        }
        throw new Exception("the card never came");
    }

    public static FoodType Food(this GeneratedCard card)
    {
        return card.DataFood.ElementAt(0).Key;
    }

    public static string Name(this GeneratedCard card)
    {
        return card.DataFood.ElementAt(0).Value;
    }

    /// <summary>How often that line was printed.</summary>
    public static int Printed(string line)
    {
        return Out.ToString().Split('\n').Count(printed => printed == line);
    }

    public static bool Visible(string path)
    {
        return Host.VisibleSprites().Contains(path);
    }

    /// <summary>The messages shown to a player since the given event count.</summary>
    public static List<MessTypes> Messages(Players player, int since = 0)
    {
        return Events.Skip(since).Where(e => (GameStreamEvent)e.Type == GameStreamEvent.ViewMessage)
            .Select(e => (MessPack)e.Data).Where(m => m.Player == player).Select(m => m.MessType).ToList();
    }

    public static Player Progress(Players player)
    {
        return player == Players.Player1 ? GameProgress.Player1Progress : GameProgress.Player2Progress;
    }
}
