// Stand-in for the project's Unity scenes and prefabs, which were not shipped: each scene is built
// in code, with blank placeholder art and sound, sprites named after what they show, and the
// PlayMaker graphs set up as events; private serialized fields are set by reflection, as Unity's
// serializer does.
using System;
using System.Linq;
using System.Reflection;
using Cave.Core;
using Common;
using Common.Model;
using Common.Pack;
using Common.Sounds;
using Customer.Slob.Model.View;
using EndScreen;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every scene as GameObjects in code and files each build under its name in Host.Scenes,
/// with the prefabs going through Host.Build. Program and Play both call Register before
/// Host.LoadFirst("Intro"), so each scene name must be in place by then.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Clip names for the Sounds component's _sounds list; each becomes an AudioClip of the same
    /// name. Playing one prints "sound &lt;name&gt;", and the tests count those lines.
    /// </summary>
    static readonly string[] SoundNames =
    {
        "Tap", "Success", "Wrong", "UnTrash", "Rat", "HandAction", "MysteryBox", "TapMysteryBox",
        "RatAppear", "TrashAppear", "Served", "Loser", "EndScreen", "EndGame"
    };

    /// <summary>
    /// Track names for Sounds' _tracks list; PlayTrack with a name not in this list throws
    /// KeyNotFoundException, as SharedPartsTests expects.
    /// </summary>
    static readonly string[] TrackNames = { "MainMenu", "Game" };

    /// <summary>Card names the generators deal besides the customers' foods.</summary>
    static readonly string[] CardNames = { "Trash", "Rat", "Hand", "Slob_TRAP_1" };

    /// <summary>Registers every scene and prefab, as the Unity project holds them.</summary>
    public static void Register()
    {
        // Intro is the scene Program and Play open first.
        Scene("Intro", Intro);
        // One level scene per Customer enum name, all built by Level, so
        // Application.LoadLevel("Clown") and the other customer names each find a scene; the tests
        // expect seven names.
        foreach (var customer in Enum.GetNames(typeof(Common.Model.Customer))) Scene(customer, Level);
        Scene("EndScreen", EndScreenScene);
        // Prefabs are not a scene: Host.Build runs them, and Resource files each one in
        // Host.Prefabs by name.
        Host.Build(Prefabs);
    }

    /// <summary>
    /// The stored builder prints "scene &lt;name&gt;" and then builds. A second Register writes
    /// over the entry of the same name instead of adding one.
    /// </summary>
    static void Scene(string name, Action build)
    {
        Host.Scenes[name] = () =>
        {
            Console.WriteLine("scene " + name);
            build();
        };
    }

    static void Intro()
    {
        Camera();
        // Each Intro build calls CreateInstance; GameTests checks that the same tagged
        // __GameProgress object is still found after a level and a return to the menu.
        GameProgress.CreateInstance();
        var lever = Sprite(null, "Lever").gameObject;
        // The lever graph's "LeverOn" runs LoadRandomCustomer; LeverTouch sends that event on the
        // first touch.
        lever.AddComponent<PlayMakerFSM>().Fsm.Events["LeverOn"] = GameProgress.LoadRandomCustomer;
        lever.AddComponent<LeverTouch>();
    }

    static void Level()
    {
        Camera();
        // Main gets its areas through Set by field name, so each name built below, such as
        // "Player1Area" or "Player2Checks", must match a field of Main; otherwise GetField returns
        // null and SetValue throws.
        var main = new GameObject("Main").AddComponent<Main>();
        // The level's "LeverOff" event returns through Main.LoadMainMenu.
        main.gameObject.AddComponent<PlayMakerFSM>().Fsm.Events["LeverOff"] = main.LoadMainMenu;
        // Public static MessTypes fields are grouped by value, keeping the first field of each
        // group. If two names share a value, only the first gets a sprite and a MessagesPack
        // entry.
        var messTypes = typeof(MessTypes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .GroupBy(field => field.GetValue(null)).Select(same => same.First()).ToList();
        foreach (var player in new[] { 1, 2 })
        {
            var side = "Player" + player;
            // Player 1's parts sit 200 below the centre and player 2's 200 above, matching the
            // lower and upper halves that the touch commands press.
            var y = player == 1 ? -200 : 200;
            Set(main, side + "Area", Child(main.transform, side + "Area", 0, y));
            var messArea = Child(main.transform, side + "MessArea", 0, y);
            // Each mess type gets its own sprite under the mess area, named after its field, such
            // as Main/Player1MessArea/Intro, which GameTests looks for.
            Set(messArea.gameObject.AddComponent<View_Messages>(), "_messagesPack", messTypes.Select(type =>
                new MessagesPack { MessType = (MessTypes)type.GetValue(null), SpriteReader = Sprite(messArea, type.Name) })
                .ToArray());
            Set(main, side + "MessArea", messArea);
            // The trash area sits 180 to the right of the player's row, and the checks 180 to the
            // left.
            Set(main, side + "TrashArea", Child(main.transform, side + "TrashArea", 180, y));
            var checks = Child(main.transform, side + "Checks", -180, y);
            for (var check = 1; check <= 3; check++)
                Sprite(checks, "Check" + check, (check - 2) * 60).color = new Color(1, 1, 1, 0);
            Set(main, side + "Checks", checks.gameObject);
        }
        var touchScreen = new GameObject("TouchScreen").AddComponent<TouchScreen>();
        var lever = Sprite(touchScreen.transform, "MainMenuLever").gameObject;
        // The collider spans the full screen width and 80 units of height around the centre line,
        // where "menu" and the tests touch at half the screen height.
        lever.AddComponent<BoxCollider>().size = new Vector3(Screen.width, 80, 1);
        Set(touchScreen, "_buttonMainMenu", lever);
    }

    static void EndScreenScene()
    {
        Camera();
        var manager = new GameObject("EndScreenManager").AddComponent<EndScreenManager>();
        foreach (var player in new[] { 1, 2 })
        {
            // Each player's end-screen side uses the same ±200 offset as in the level.
            var side = Child(manager.transform, "Player" + player, 0, player == 1 ? -200 : 200);
            var messages = Child(side, "Messages").gameObject.AddComponent<Messages>();
            // These four names are both the sprite names and the Messages field names they are set
            // into.
            foreach (var name in new[] { "Winner", "Loser", "YouWinTheGame", "WinnerByDefault" })
                Set(messages, name, Sprite(messages.transform, name));
            var empty = Child(side, "EmptyProfiles").gameObject.AddComponent<EmptyProfiles>();
            // Four empty-profile slots, prof1 to prof4; the end screen shows those not taken by
            // served customers.
            for (var place = 1; place <= 4; place++)
                Set(empty, "prof" + place, Sprite(empty.transform, "prof" + place).gameObject);
            var customers = Child(side, "CustomersProfile").gameObject.AddComponent<CustomersProfile>();
            foreach (var name in Enum.GetNames(typeof(Common.Model.Customer)))
            {
                var portrait = Sprite(customers.transform, name);
                // Portraits start inactive; the end screen turns on those of the customers a
                // player has served.
                portrait.gameObject.SetActive(false);
                Set(customers, name, portrait);
            }
            Set(manager, "Player" + player + "_Messages", messages);
            Set(manager, "Player" + player + "_EmptyProfs", empty);
            Set(manager, "Player" + player + "_Customers", customers);
        }
        var buttons = new GameObject("Buttons").AddComponent<Buttons>();
        Set(buttons, "_continueBtn", Sprite(buttons.transform, "Continue"));
        Set(buttons, "_mainMenuBtn", Sprite(buttons.transform, "MainMenu"));
        manager.ScreenButtons = buttons;
        // The black screen's graph continues to a random customer on "LeverOn" and goes back to
        // the main menu on "LeverOff".
        manager.BlackScreen = new GameObject("BlackScreen").AddComponent<PlayMakerFSM>();
        manager.BlackScreen.Fsm.Events["LeverOn"] = GameProgress.LoadRandomCustomer;
        manager.BlackScreen.Fsm.Events["LeverOff"] = manager.LoadMainMenu;
    }

    static void Prefabs()
    {
        // The "GameProgress" tag is how FindGameObjectWithTag finds this object in the tests.
        var progress = new GameObject("__GameProgress") { tag = "GameProgress" };
        var gameProgress = progress.AddComponent<GameProgress>();
        var sounds = Child(progress.transform, "Sounds").gameObject.AddComponent<Sounds>();
        Set(sounds, "_sounds", Clips(SoundNames));
        Set(sounds, "_tracks", Clips(TrackNames));
        Set(sounds, "_soundPlayer", sounds.gameObject.AddComponent<AudioSource>());
        Set(sounds, "_musicPlayer", sounds.gameObject.AddComponent<AudioSource>());
        // The Sounds child is handed to GameProgress through its _childSounds field.
        Set(gameProgress, "_childSounds", sounds);
        Resource(progress);

        // One card prefab per food URL plus each of CardNames, each with a BG child, filed under
        // its own name.
        foreach (var name in Customer.Slob.Model.Logic.CardGenerator.FoodUrLs.Concat(CardNames))
        {
            var card = Sprite(null, name);
            Sprite(card.transform, "BG");
            Resource(card.gameObject);
        }

        var box = new GameObject("MysteryBox").AddComponent<MysteryBox>();
        var countdown = Child(box.transform, "Countdown");
        box.Message = Sprite(countdown, "Message");
        box.DelayStart = new[] { "1", "2", "3" }.Select(digit => Sprite(countdown, digit)).ToArray();
        // Ten digit prefabs; the index equals the digit, so TapsResource[2] is the "2" sprite,
        // whose clone GameTests finds as Taps/2(Clone).
        box.TapsResource = Enumerable.Range(0, 10).Select(digit => Host.Prefab(Sprite(null, digit.ToString()).gameObject)).ToArray();
        box.TapsContainer = Child(box.transform, "Taps");
        box.Box = Sprite(box.transform, "Box").transform;
        Sprite(box.transform, "BG");
        box.WinEffect = Host.Prefab(Sprite(null, "WinEffect").gameObject);
        box.LoseEffect = Host.Prefab(Sprite(null, "LoseEffect").gameObject);
        Resource(box.gameObject);
    }

    /// <summary>
    /// Files the prefab under its own GameObject name; a later prefab with the same name replaces
    /// the earlier one.
    /// </summary>
    static void Resource(GameObject prefab)
    {
        Host.Prefabs[prefab.name] = Host.Prefab(prefab);
    }

    static AudioClipPair[] Clips(string[] names)
    {
        return names.Select(name => new AudioClipPair { name = name, clip = new AudioClip(name) }).ToArray();
    }

    static void Camera()
    {
        new GameObject("Camera").AddComponent<UnityEngine.Camera>();
    }

    /// <summary>
    /// A null parent leaves the child at the root of the scene. The position is local, with z
    /// always 0.
    /// </summary>
    static Transform Child(Transform parent, string name, float x = 0, float y = 0)
    {
        var child = new GameObject(name).transform;
        child.parent = parent;
        child.localPosition = new Vector3(x, y, 0);
        return child;
    }

    /// <summary>
    /// Sprites take only an x offset; y stays 0 relative to the parent.
    /// </summary>
    static SpriteRenderer Sprite(Transform parent, string name, float x = 0)
    {
        return Child(parent, name, x).gameObject.AddComponent<SpriteRenderer>();
    }

    /// <summary>Sets a serialized field, public or private, as Unity's serializer does.</summary>
    static void Set(Object target, string field, object value)
    {
        // GetField with these flags finds instance fields of any access declared on the runtime
        // type, and public ones inherited from bases, but not private fields of a base class. A
        // misspelled name gives null and a NullReferenceException, and a value of the wrong type
        // makes SetValue throw.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .SetValue(target, value);
    }
}

/// <summary>Stand-in for the Intro lever's PlayMaker graph: the first touch sends "LeverOn".</summary>
class LeverTouch : MonoBehaviour
{
    /// <summary>
    /// Latches after the first touch, so later touches never send "LeverOn" again.
    /// </summary>
    bool _pulled;

    void Update()
    {
        if (_pulled || Input.touchCount == 0) return;
        _pulled = true;
        GetComponent<PlayMakerFSM>().Fsm.Event("LeverOn");
    }
}
