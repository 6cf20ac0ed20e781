using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: plays the engine's part. Registers the game's scenes, loads the first one (the Opening, or the
// scene named by the first argument, as the editor plays the open scene), then reads the player's input as
// lines on standard input, one frame being 1/30 s:
//   key <KeyCode> [frames]        hold a key for N frames (default 1), then release it (one more frame)
//   mouse <button> [frames]       hold a mouse button (0 left, 1 right, 2 middle)
//   button <name> [frames]        hold a virtual button (e.g. Submit)
//   axis <name> <value> [frames]  hold an axis at the value, then back to 0
//   aim <x> <y>                   set the mouse position in screen pixels
//   type <text>                   type text into the focused text field (the console), one frame
//   wait <frames>                 step frames
//   # ...                         a comment
// After each line it prints "[state] scene=... player=(x, y, z) hp=hp/max", and "[gui] ..." for each label
// the game's GUI (the debug console) newly shows; while frames step, "[text] ..." for each UI text newly shown.
// The game's log goes to standard output too.
// At the end of input (or when the game quits) it stops.
public static class Program
{
    public static void Main(string[] arguments)
    {
        Host.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene(arguments.Length > 0 ? arguments[0] : "Opening");

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : "";
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int Frames(int i) => args.Length > i ? int.Parse(args[i]) : 1;
            switch (words[0].ToLowerInvariant())
            {
                case "": case "#": continue;
                case "key":
                    var key = Enum.Parse<KeyCode>(args[0], true);
                    Hold(() => Host.SetKey(key, true), () => Host.SetKey(key, false), Frames(1));
                    break;
                case "mouse":
                    var mouse = int.Parse(args[0]);
                    Hold(() => Host.SetMouseButton(mouse, true), () => Host.SetMouseButton(mouse, false), Frames(1));
                    break;
                case "button":
                    Hold(() => Host.SetButton(args[0], true), () => Host.SetButton(args[0], false), Frames(1));
                    break;
                case "axis":
                    var value = float.Parse(args[1], CultureInfo.InvariantCulture);
                    Hold(() => Host.SetAxis(args[0], value), () => Host.SetAxis(args[0], 0), Frames(2));
                    break;
                case "aim":
                    Host.MousePosition = new Vector3(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture), 0);
                    break;
                case "type":
                    Host.TypeText(rest);
                    Step(1);
                    break;
                case "wait":
                    Step(Frames(0));
                    break;
                default:
                    if (!words[0].StartsWith("#"))
                    {
                        Console.WriteLine("[input] unknown line: " + line);
                    }
                    continue;
            }
            Console.WriteLine("[state] " + State());
            for (int i = shown.Count == 0 || Host.GuiLabels.Count < shown.Count || Host.GuiLabels[0] != shown[0] ? 0 : shown.Count; i < Host.GuiLabels.Count; i++)
            {
                Console.WriteLine("[gui] " + Host.GuiLabels[i]);
            }
            shown = new List<string>(Host.GuiLabels);
        }
    }

    static List<string> shown = new List<string>();

    static void Hold(Action press, Action release, int frames)
    {
        press();
        Step(frames);
        release();
        Step(1);
    }

    static HashSet<string> texts = new HashSet<string>();

    // Steps frames until the game quits, printing "[text] ..." for each UI text that newly shows (opaque, active).
    static void Step(int frames)
    {
        for (int i = 0; i < frames && !Host.QuitRequested; i++)
        {
            Host.Step(Scenes.Frame);
            var now = new HashSet<string>();
            foreach (var text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
            {
                if (text.color.a >= 1 && text.CrossFadeTarget > 0 && text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text)) now.Add(text.text);
            }
            foreach (var text in now)
            {
                if (!texts.Contains(text)) Console.WriteLine("[text] " + text);
            }
            texts = now;
        }
    }

    static string State()
    {
        var player = UnityEngine.Object.FindObjectOfType<Player>();
        var where = player == null ? "none" : string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00}) hp={3}/{4}",
            player.transform.position.x, player.transform.position.y, player.transform.position.z, player.HitPoints, player.MaxHitPoints);
        return "scene=" + SceneManager.GetActiveScene().name + " player=" + where;
    }
}
