// The start: plays Unity's part for the level. It builds scene 1 as the Unity scene would hold
// it, runs its frames and passes typed button presses to GameManager1, one command a line.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns each typed line into a PlayerPrefs write, a GameManager1 field write, a reflected
/// GameManager1 method call or a run of frames, and prints one screen line after each acting
/// command. All its state is static, so Begin must run before Command, and running Begin again
/// starts over.
/// </summary>
public static class Program
{
    /// <summary>
    /// Replaced on every load of scene 1. A caller that kept the old reference still holds a
    /// manager whose objects were cleared from the scene, so it must read this field again after
    /// Next or Restart.
    /// </summary>
    public static GameManager1 game;
    /// <summary>
    /// started makes the first acting command run the level's opening frame before it acts. That
    /// way Start reads the saved ints set by earlier prefs lines. menu is set by Load for any scene
    /// but 1, and it stops both Main's loop and further frames.
    /// </summary>
    static bool started, menu;
    // The static fields of GameManager1 that the level's other scripts raise.
    static readonly string[] raised = { "fine", "playercollision", "life", "dooron", "anytri", "indicator", "lvlno", "mapno" };
    // The saved ints that the main menu leaves.
    static readonly string[] saved = { "selectedcar", "control", "sound", "music", "coins", "levelsel", "map" };
    /// <summary>
    /// Names printed for game.panels in index order. Screen reads panels[0] to panels[4], so panels
    /// must hold at least five entries, as BuildLevel gives it.
    /// </summary>
    static readonly string[] panelnames = { "pause", "complete", "fail", "settings", "life" };

    /// <summary>
    /// Reads lines until input ends or a scene other than 1 is loaded. The command that loads the
    /// main menu is the last one read.
    /// </summary>
    static void Main()
    {
        Begin();
        string line;
        while (!menu && (line = Console.ReadLine()) != null)
            Command(line);
    }

    /// <summary>
    /// Registers the loader of scenes and loads scene 1; its first frame runs with the first command.
    /// </summary>
    public static void Begin()
    {
        // Must be set before LoadLevel, which calls Engine.loader directly; a null loader would
        // throw there.
        Engine.loader = Load;
        // Both flags are reset so that a second Begin, as each test constructor makes, runs the
        // opening frame again and reopens the read loop.
        started = false;
        menu = false;
        // LoadLevel clears every object, pending Invoke and coroutine before it calls Load, so
        // nothing from an earlier run survives into the new scene.
        Application.LoadLevel(1);
    }

    static void Load(int level)
    {
        // Only scene 1 is built here. Any other index, such as the 0 that Home loads in the tests,
        // ends the run.
        if (level == 1)
        {
            // The new manager has not run Start yet; that happens on its first RunFrame, which
            // Command runs with the next acting command.
            game = BuildLevel();
        }
        else
        {
            Console.WriteLine("Scene " + level + " is the main menu, which is not in this project: the run ends.");
            menu = true;
        }
    }

    /// <summary>
    /// Runs one typed command and, but for prefs, one frame after it, then prints the screen line.
    /// </summary>
    public static void Command(string line)
    {
        // RemoveEmptyEntries lets repeated spaces pass. A blank line yields no words, so it is
        // ignored and runs no frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        try
        {
            // prefs writes a saved int and returns before any frame. Several prefs lines can
            // therefore be set before the opening frame's Start reads them. The key must be one of
            // saved and the value an int, or the catch prints an error.
            if (words[0] == "prefs")
            {
                PlayerPrefs.SetInt(OneOf(saved, words, 1), int.Parse(Arg(words, 2)));
                return;
            }
            // The opening frame runs once, before the first acting command does anything. With
            // "wait 0", which runs no frames of its own, only this frame and the trailing one run.
            if (!started)
            {
                started = true;
                Engine.RunFrame(1f / 60);
            }
            Run(words);
            // Run may have loaded the main menu, which clears the scene. In that case no frame
            // runs and no screen line is printed, and Main's loop then stops.
            if (menu)
                return;
            // Every acting command is followed by one 1/60 s frame, so effects that a button
            // leaves for Update appear in the printed line. "wait n" therefore runs n times 60
            // frames plus this one.
            Engine.RunFrame(1f / 60);
            Console.WriteLine(Screen());
        }
        catch (Exception e)
        {
            // Reflected calls wrap what they throw in TargetInvocationException, so the inner
            // message is printed instead. The trailing frame and the screen line of a failed
            // command are skipped, and the run goes on.
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
    }

    static void Run(string[] words)
    {
        if (words[0] == "wait")
        {
            // Parsing with the invariant culture reads "2.1" the same in every locale. RunSeconds
            // then rounds 2.1 × 60 to 126 frames.
            Engine.RunSeconds(float.Parse(Arg(words, 1), CultureInfo.InvariantCulture));
        }
        else if (words[0] == "drive")
        {
            // The bus drives to the current stop and enters its trigger.
            GameManager1.vehicle.transform.position = game.thisstop.transform.position;
            // This is the same value that "set dooron 1" writes. The move above puts the stop's
            // passengers, who stand 4 units along x from the stop root, inside their 10-unit
            // boarding distance.
            GameManager1.dooron = 1;
        }
        else if (words[0] == "set")
        {
            // Only the names in raised are accepted.
            FieldInfo field = typeof(GameManager1).GetField(OneOf(raised, words, 1));
            // The text is converted to the field's own type with the invariant culture, so bool
            // fields take true or false and int fields take digits. Text of the wrong form throws,
            // and the catch prints the error.
            field.SetValue(null, Convert.ChangeType(Arg(words, 2), field.FieldType, CultureInfo.InvariantCulture));
        }
        else
        {
            // A UI button: the public method of that name, with its int where it takes one.
            MethodInfo method = typeof(GameManager1).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // Public, Instance and DeclaredOnly keep inherited members such as
            // MonoBehaviour.Invoke out of reach. An unknown name throws here.
            if (method == null)
                throw new ArgumentException("unknown command " + words[0]);
            // Each parameter takes the next word in order. A missing word throws through Arg, so
            // "ChangeController" needs its number while "Pause" needs none.
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++)
                args[i] = Convert.ChangeType(Arg(words, i + 1), parameters[i].ParameterType, CultureInfo.InvariantCulture);
            method.Invoke(game, args);
        }
    }

    /// <summary>
    /// Index 0 is the command itself, so values start at 1, and the error message names the
    /// command.
    /// </summary>
    static string Arg(string[] words, int index)
    {
        if (index < words.Length)
            return words[index];
        throw new ArgumentException(words[0] + " is missing a value");
    }

    /// <summary>
    /// The match is exact and case-sensitive against a fixed list, so prefs and set cannot reach
    /// any other key or field.
    /// </summary>
    static string OneOf(string[] names, string[] words, int index)
    {
        if (Array.IndexOf(names, Arg(words, index)) < 0)
            throw new ArgumentException(words[0] + " takes one of " + string.Join(", ", names));
        return words[index];
    }

    /// <summary>
    /// The clock, coins, open panels, active camera, door button and brake, and the texts that show.
    /// </summary>
    static string Screen()
    {
        // Each open panel adds a space-led name. If none is active, open stays empty and is
        // printed as none.
        string open = "";
        for (int i = 0; i < panelnames.Length; i++)
            if (game.panels[i].activeInHierarchy)
                open += " " + panelnames[i];
        if (game.Finepannel.activeInHierarchy)
            open += " fine";
        if (game.collisionpannel.activeInHierarchy)
            open += " collision";
        // The cameras are checked as orbit, then general, then drive, so if more than one is
        // active only the first is named. carindex picks the chosen bus's entries.
        string camera = "none";
        if (game.RCCcam.activeInHierarchy)
            camera = "orbit";
        else if (game.generalcam[game.carindex].activeInHierarchy)
            camera = "general";
        else if (game.drivecam[game.carindex].activeInHierarchy)
            camera = "drive";
        string screen = "clock " + game.TimeLap.text + " | coins " + game.Coins.text + " | panels" + (open == "" ? " none" : open)
            + " | camera " + camera + " | door button " + (game.doorbtn.activeInHierarchy ? "shown" : "hidden")
            + " | brake " + (game.brakes.GetComponent<RCC_UIController>().pressing ? "pressed" : "released");
        // Only texts that are active in the hierarchy and not empty are listed, under their
        // object's name. The complete and fail windows share the names coins, time and total, so
        // they are told apart only by order.
        foreach (Text text in new[] { game.lifeerror, game.coinstxt, game.timetxt, game.totalrewardtxt, game.coinstxt1, game.timetxt1, game.totalrewardtxt1 })
            if (text.gameObject.activeInHierarchy && text.text != "")
                screen += " | " + text.gameObject.name + " " + text.text;
        return screen;
    }

    /// <summary>
    /// Builds scene 1 as the Unity scene holds it: a GameManager1 with every field it uses wired.
    /// </summary>
    public static GameManager1 BuildLevel()
    {
        // Engine.RunFrame walks objects in creation order, so building the manager first makes its
        // Start and Update run before the stop and passenger scripts each frame.
        GameManager1 manager = Add<GameManager1>("GameManager", null);
        manager.panelloc = At("panelloc", null, 0, 0, 0);
        manager.paneltoploc = At("paneltoploc", null, 0, 800, 0);
        string[] windows = { "Pausepnl", "Completepnl", "Failpnl", "Playsetting", "Lifepnl" };
        GameObject[] window = new GameObject[windows.Length];
        manager.panels = new GameObject[windows.Length];
        // Each window is the child of an inactive holder, and panels holds the holders. Screen
        // reports a panel through its holder, while the window itself starts at y 800, the height
        // of paneltoploc.
        for (int i = 0; i < windows.Length; i++)
        {
            manager.panels[i] = Make("panel" + i, null, false);
            window[i] = At(windows[i], manager.panels[i], 0, 800, 0);
        }
        manager.Pausepnl = window[0];
        manager.Completepnl = window[1];
        manager.Failpnl = window[2];
        manager.Playsetting = window[3];
        manager.Lifepnl = window[4];
        manager.coinstxt = Add<Text>("coins", window[1]);
        manager.timetxt = Add<Text>("time", window[1]);
        manager.totalrewardtxt = Add<Text>("total", window[1]);
        manager.coinstxt1 = Add<Text>("coins", window[2]);
        manager.timetxt1 = Add<Text>("time", window[2]);
        manager.totalrewardtxt1 = Add<Text>("total", window[2]);
        manager.Soundbtn = Add<Image>("Soundbtn", window[3]).gameObject;
        manager.Musicbtn = Add<Image>("Musicbtn", window[3]).gameObject;
        manager.lifeerror = Add<Text>("lifeerror", window[4]);
        // The two sprites get names so they can be told apart. The tests compare them by reference
        // with overrideSprite.
        manager.on = new Sprite { name = "on" };
        manager.off = new Sprite { name = "off" };
        manager.TimeLap = Add<Text>("TimeLap", null);
        manager.Coins = Add<Text>("Coins", null);
        manager.RCCcam = Add<RCC_Camera>("RCCcam", null, false).gameObject;
        manager.vehicles = new GameObject[2];
        manager.generalcam = new GameObject[2];
        manager.drivecam = new GameObject[2];
        manager.door = new GameObject[2];
        // Two buses, index 0 and 1. Each starts inactive, tagged Player, with brakeTorque 2000 and
        // two children: Playerorg one unit up and a door with an Animator. The passenger test
        // counts children as 2 plus the number boarded.
        for (int i = 0; i < 2; i++)
        {
            RCC_CarControllerV3 bus = Add<RCC_CarControllerV3>("Bus" + i, null, false);
            bus.brakeTorque = 2000;
            bus.gameObject.tag = "Player";
            At("Playerorg", bus.gameObject, 0, 1, 0).tag = "Playerorg";
            manager.door[i] = Add<Animator>("door", bus.gameObject).gameObject;
            manager.vehicles[i] = bus.gameObject;
            manager.generalcam[i] = Make("generalcam" + i, null, false);
            manager.drivecam[i] = Make("drivecam" + i, null, false);
        }
        manager.brakes = Add<RCC_UIController>("brakes", null).gameObject;
        manager.Soundobj = Add<AudioSource>("sound", null).gameObject;
        manager.Musicobj = Add<AudioSource>("music", null).gameObject;
        manager.Btnclicksound = Add<AudioSource>("click", null);
        manager.Countersound = Add<AudioSource>("counter", null);
        manager.Footsteps = Make("Footsteps", null, false);
        manager.Horn = Make("Horn", null, false);
        manager.indicatorsound = Make("indicatorsound", null, false);
        manager.Finepannel = Make("Finepannel", null, false);
        manager.collisionpannel = Make("collisionpannel", null, false);
        manager.doorbtn = Make("doorbtn", null, false);
        // Unlike the other single objects, Disablecontrol and Disablemap start active.
        manager.Disablecontrol = Make("Disablecontrol", null);
        manager.Disablemap = Make("Disablemap", null);
        // Three stop locations, each a root object at a fixed world position. The first-stop test
        // expects thisstop to be placed at Levels[1].
        manager.Levels = new[] { At("stop0", null, 200, 0, 210), At("stop1", null, 0, 0, 210), At("stop2", null, 200, 0, 0) };
        // The stop prefab is an asset, not a part of the scene: it waits under an inactive holder.
        GameObject stop = Make("Busstop", Make("Prefabs", null, false));
        // The prefab is built once here with its busstopmanager, minimap item and children. The
        // stops placed in the level are copies of it.
        stop.AddComponent<busstopmanager>().pickdrop = 1;
        stop.AddComponent<bl_MiniMapItem>();
        // Passengers is the stop's first child, which the tests reach by GetChild(0). Its two
        // inactive groups hold 2 and 3 passengers, each 4 units along x from the stop and i units
        // along z.
        GameObject passengers = Make("Passengers", stop);
        for (int group = 0; group < 2; group++)
        {
            GameObject waiting = Make("Group" + group, passengers, false);
            for (int i = 0; i < 2 + group; i++)
                At("Passenger", waiting, 4, 0, i).AddComponent<Passengerseatsystem1>();
        }
        // Shelter and Sign are added after Passengers so that Passengers stays child 0.
        Make("Shelter", stop);
        Make("Sign", stop);
        manager.Busstopprefb = stop;
        return manager;
    }

    /// <summary>
    /// A new GameObject joins the open scene when it is constructed. Parenting keeps its world
    /// position at the origin, so its local offset becomes minus the parent's position.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        GameObject made = new GameObject(name);
        made.transform.parent = parent?.transform;
        made.SetActive(active);
        return made;
    }

    /// <summary>
    /// The position is set after parenting, so x, y and z are world coordinates, not offsets from
    /// the parent.
    /// </summary>
    static GameObject At(string name, GameObject parent, float x, float y, float z)
    {
        GameObject made = Make(name, parent);
        made.transform.position = new Vector3(x, y, z);
        return made;
    }

    /// <summary>
    /// Returns the component, not its object; callers that need the object take .gameObject.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active).AddComponent<T>();
    }
}
