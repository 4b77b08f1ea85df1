// The Player: does Unity's part for this game. It loads Intro as Unity loads its first scene, then
// reads commands from standard input, one a line, until its end:
//   1 / 2    a touch on player 1's half (lower) or player 2's (upper), for one frame
//   menu     a touch on the level's main-menu lever, across the middle of the screen
//   esc      Escape for one frame
//   wait S   S seconds of frames
//   look     the scene's name and the path of every visible sprite
// Option --seed N seeds Random, for repeatable runs.
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        var seed = Array.IndexOf(args, "--seed");
        if (seed >= 0) UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
        Scenes.Register();
        Host.LoadFirst("Intro");
        string line;
        while ((line = Console.ReadLine()) != null) Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    static void Run(string[] words)
    {
        switch (words.Length == 0 ? "" : words[0])
        {
            case "":
                break;
            case "1":
                Host.Touch(Screen.height / 4f);
                Host.Frame();
                break;
            case "2":
                Host.Touch(Screen.height * 3 / 4f);
                Host.Frame();
                break;
            case "menu":
                Host.Touch(Screen.height / 2f);
                Host.Frame();
                break;
            case "esc":
                Host.Key(KeyCode.Escape);
                Host.Frame();
                break;
            case "wait":
                Host.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "look":
                Console.WriteLine("look " + Application.loadedLevelName);
                foreach (var path in Host.VisibleSprites()) Console.WriteLine("  " + path);
                break;
            default:
                Console.WriteLine("unknown command: " + string.Join(" ", words));
                break;
        }
    }
}
