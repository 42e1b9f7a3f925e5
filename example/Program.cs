// The engine's part for a player: loads the menu, then runs frames on commands read one a line from
// standard input (see README). The engine itself is the stand-in in stubs/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElvoDex;
using UnityEngine;

public static class Commands
{
    /// <summary>
    /// Pointer state of the last frame run; move, wait and click reuse it, so a drag begun with
    /// press stays held until release.
    /// </summary>
    private static bool held;

    public static void Main()
    {
        // With the invariant culture, float.Parse reads "0.5" and printed vectors and numbers use
        // a dot, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Host.Load(0);
        // One frame with the pointer up runs Start on the menu before the first command is read.
        Host.Frame(false);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) Run(line);
    }

    public static void Run(string line)
    {
        // Gives at most two parts: "tap cell 1 0" splits into "tap" and "cell 1 0", and a line
        // with no space leaves the argument empty.
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "": break;
            // Two frames, pressed then released, so the pointer's down and up edges each show in a
            // frame of their own.
            case "tap": Aim(argument); Step(true); Step(false); break;
            case "press": Aim(argument); Step(true); break;
            // Moves the pointer and runs a frame with the button state unchanged: a drag while
            // held, a hover otherwise.
            case "move": Aim(argument); Step(held); break;
            case "release": Step(false); break;
            case "wait":
                // Runs frames until the summed frame times reach the seconds given, about 30
                // frames for "wait 0.5" at 60 a second; a missing or non-numeric argument makes
                // float.Parse throw.
                for (float t = 0; t < float.Parse(argument); t += Host.frameTime) Step(held);
                break;
            case "click": Click(argument); break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    private static void Step(bool pressed)
    {
        held = pressed;
        Host.Frame(pressed);
    }

    // A pixel "X Y", "cell X Z" of the crate nearest the camera, or the name of an object on screen.
    private static void Aim(string target)
    {
        string[] words = target.Split(' ');
        // An empty target leaves the pointer where it was, so a bare press or move acts at the
        // last aimed point.
        if (target == "") return;
        // With the crates Scenes builds (4 by 2 cells of size 1, 2 high), cell 0 0 lies at local
        // (-1.5, 2, -0.5) before the crate's pose is applied.
        if (words.Length == 3 && words[0] == "cell") Input.mousePosition = Camera.main.WorldToScreenPoint(CellTop(CrateInUse(), int.Parse(words[1]), int.Parse(words[2])));
        else if (words.Length == 2 && float.TryParse(words[0], out float x) && float.TryParse(words[1], out float y)) Input.mousePosition = new Vector3(x, y, 0);
        else if (Live<Transform>().FirstOrDefault(t => t.name == target) is Transform found) Input.mousePosition = Camera.main.WorldToScreenPoint(found.position);
        else Console.WriteLine("nothing named " + target);
    }

    /// <summary>
    /// First throws when no crate is active.
    /// </summary>
    public static Basket CrateInUse() => Live<Basket>().OrderBy(b => Vector3.Distance(b.transform.position, Camera.main.transform.position)).First();

    // The point of the crate's top face above cell (x, z), where a tap on that cell lands.
    public static Vector3 CellTop(Basket b, int x, int z) => b.transform.position + b.transform.rotation *
        new Vector3((x - (b.GetWidth() - 1) * 0.5f) * b.GetSize(), b.GetMaxHeight(), (z - (b.GetHeight() - 1) * 0.5f) * b.GetSize());

    /// <summary>
    /// Only objects active in their hierarchy count, in the order the engine holds them, with the
    /// first component of type T from each.
    /// </summary>
    private static IEnumerable<T> Live<T>() => Host.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null);

    private static void Click(string name)
    {
        // Panels and locks have no click action, so naming one reports it as not shown, as does a
        // button whose parent is hidden.
        if (Scenes.ui.TryGetValue(name, out var button) && button.onClick != null && button.gameObject.activeInHierarchy)
        {
            button.onClick();
            // The frame after the click lets new objects wake and start, and a requested scene
            // load happen, before the next command.
            Step(held);
        }
        else Console.WriteLine("no button shown named " + name);
    }

    private static void Show()
    {
        Console.WriteLine("shown: " + string.Join(", ", Scenes.ui.Where(u => u.Value.gameObject.activeInHierarchy).Select(u => u.Key)));
        // A destroyed GameManager compares equal to null, so after a return to the menu the stale
        // static instance no longer passes here.
        if (GameManager.instance != null)
            Console.WriteLine($"state: {GameManager.instance.GetGameState()}, in game: {UIManager.IsGame()}, progress: {UIManager.instance.GetProgressBarValue():0.00}, sky at {Live<Sky>().First().transform.position}");
        foreach (Basket b in Live<Basket>())
        {
            // Child 0 is the crate's mesh, made before its items holder in Scenes.Level.
            Console.Write($"{b.name} at {b.transform.position} turned {b.transform.rotation.eulerAngles}, "
                + string.Join(" + ", b.transform.GetChild(0).GetComponent<MeshRenderer>().materials.Select(m => m.name)) + "; cell heights");
            // A cell's top point lies straight above its centre and at least a cell's width from
            // the others, so the nearest element found is that cell's own.
            for (int z = 0; z < b.GetHeight(); z++)
                for (int x = 0; x < b.GetWidth(); x++) Console.Write($" {x},{z}:{b.GetClosestGridElement(CellTop(b, x, z)).heightValue}");
            Console.WriteLine();
        }
        // For the -10° tilt Scenes gives trays, eulerAngles.x reads 350, printed as -10.
        foreach (PlaceableObjectsBasket t in Live<PlaceableObjectsBasket>()) Console.WriteLine($"{t.name} at {t.transform.position} tilted {t.transform.rotation.eulerAngles.x - 360:0}");
        // Items sit under an items holder, whose parent is the tray or crate named here.
        foreach (PlaceableObject p in Live<PlaceableObject>())
            Console.WriteLine($"{p.name} in {p.transform.parent.parent.name} at {p.transform.position}" + (p.IsSet() ? $", its cell {p.GetAssociatedGridElement().heightValue} high" : ""));
        Console.WriteLine($"saved: LEVEL {PlayerPrefs.GetInt("LEVEL")}, levelLock7 {PlayerPrefs.GetInt("levelLock7")}, levelLock8 {PlayerPrefs.GetInt("levelLock8")}");
    }
}
