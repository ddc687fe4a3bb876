// The host's part: builds a game's scene, runs its frames of 1/60 s and plays an input script.
using System;
using System.IO;
using System.Linq;
using HVRCORE;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Printed with the usage lines when the scene name is missing or unknown; each entry matches a
    /// case in Run, and a controller's index defaults to 1 as in Pad.
    /// </summary>
    public const string Help = @"commands, one a line:
  wait <seconds>                 run frames; then print the scene's status line
  press <KeyCode> | release <KeyCode>
  button <Fire1> down|up         Input buttons;  axis <Mouse X> <value>
  aim <object> <target>          turn an object to face another, by name
  turn <object> <x> <y> <z>      set an object's local Euler angles
  hvr <ButtonType> down|up [i]   a controller (connected on first use, with those before it):
  touch <x> <y> [i]              i is 1 for the right hand (the default), 2 for the left
  load <scene>                   SceneManager.LoadScene";

    /// <summary>
    /// Returns 1 without loading anything when the first argument is absent or not a key of
    /// Scenes.All; otherwise it runs every script line in order and returns 0.
    /// </summary>
    public static int Main(string[] args)
    {
        // The lookup uses the dictionary's default string comparison, so the scene name must match
        // in case as well.
        if (args.Length == 0 || !Scenes.All.ContainsKey(args[0]))
        {
            Console.WriteLine("usage: dotnet run --project example -- <Scene> [script-file]");
            Console.WriteLine("scenes: " + string.Join(", ", Scenes.All.Keys));
            Console.WriteLine(Help);
            return 1;
        }
        // Subscribed before the first scene loads, so anything the engine reports while that scene
        // builds is printed too.
        Engine.Reported += s => Console.WriteLine("[engine] " + s);
        // Builders must be registered before LoadScene, which finds a scene's builder by its name.
        Scenes.RegisterAll();
        SceneManager.LoadScene(args[0]);
        // A built-in script is split on '\n' only; any '\r' left at a line's end is removed by the
        // Trim below.
        var script = args.Length > 1 ? File.ReadAllLines(args[1]) : Scenes.All[args[0]].Script.Split('\n');
        // Blank lines and lines starting with '#' are skipped; each other line is echoed after ">
        // " before it runs.
        foreach (var line in script.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
        {
            Console.WriteLine("> " + line);
            Run(line);
        }
        return 0;
    }

    /// <summary>
    /// Words are split on runs of spaces; a line with too few words or an unparsable number throws,
    /// and nothing catches it.
    /// </summary>
    static void Run(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "wait":
                // The status comes from the scene active after the frames, which is a new scene if
                // one loaded during them.
                Engine.Run(float.Parse(w[1]));
                var scene = SceneManager.GetActiveScene().name;
                // A scene with no SceneDef prints only its name.
                Console.WriteLine(Scenes.All.TryGetValue(scene, out var def) ? def.Status() : "scene " + scene);
                break;
            case "press": Input.Press(Enum.Parse<KeyCode>(w[1])); break;
            case "release": Input.Release(Enum.Parse<KeyCode>(w[1])); break;
            case "button": Input.SetButton(w[1], w[2] == "down"); break;
            // All words between the first and the last form the axis name: "axis Mouse X 0.5"
            // gives "Mouse X" and 0.5.
            case "axis": Input.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), float.Parse(w[w.Length - 1])); break;
            case "aim":
                // The target is looked up only when the first object exists, so a missing object
                // prints one line, not two.
                Transform from = Find(w[1]), to = from ? Find(w[2]) : null;
                if (to) from.LookAt(to);
                break;
            case "turn":
                var turned = Find(w[1]);
                if (turned) turned.localEulerAngles = new Vector3(float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]));
                break;
            case "hvr":
                var c = Pad(w);
                // Any word other than "down" releases the button.
                if (w[2] == "down") c.Press(Enum.Parse<ButtonType>(w[1]));
                else c.Release(Enum.Parse<ButtonType>(w[1]));
                break;
            // The optional index here is the fourth word too: "touch 0.5 0.5 2" sets the left
            // controller's touch.
            case "touch": Pad(w).touch = new Vector2(float.Parse(w[1]), float.Parse(w[2])); break;
            case "load": SceneManager.LoadScene(w[1]); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    /// <summary>The active object of that name, or one line saying there is none.</summary>
    static Transform Find(string name)
    {
        // GameObject.Find only returns active objects, so an inactive one reports as missing.
        var go = GameObject.Find(name);
        if (!go) Console.WriteLine("no object " + name);
        return go ? go.transform : null;
    }

    /// <summary>The controller that the command's optional fourth word names; 1, the right hand, by default.</summary>
    static Controller Pad(string[] w)
    {
        return HvrApi.Connect(w.Length > 3 ? int.Parse(w[3]) : 1);
    }
}
