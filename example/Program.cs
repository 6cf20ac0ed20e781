using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the engine's part. Registers the game's scenes, loads the first one, then reads the
/// player's input as lines on standard input, one frame being 1/30 s:
///   key &lt;KeyCode&gt; [frames]        hold a key for N frames (default 1), then release it
///   mouse &lt;button&gt; [frames]       hold a mouse button (0 left, 1 right, 2 middle)
///   button &lt;name&gt; [frames]        hold a virtual button (e.g. Submit)
///   axis &lt;name&gt; &lt;value&gt; [frames]  hold an axis at the value, then back to 0
///   aim &lt;x&gt; &lt;y&gt;                   set the mouse position in screen pixels
///   type &lt;text&gt;                  type text into the focused text field (the console), one frame
///   wait &lt;frames&gt;                step frames
///   # ...                        a comment
/// After each line it prints "[state] scene=... player=(x, y, z) hp=hp/max". The game's log goes to
/// standard output too. At the end of input (or when the game quits) it stops.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Opening");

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
                    Host.Step(Scenes.Frame);
                    break;
                case "wait":
                    Host.Step(Scenes.Frame, Frames(0));
                    break;
                default:
                    if (!words[0].StartsWith("#"))
                    {
                        Console.WriteLine("[input] unknown line: " + line);
                    }
                    continue;
            }
            Console.WriteLine("[state] " + State());
        }
    }

    static void Hold(Action press, Action release, int frames)
    {
        press();
        Host.Step(Scenes.Frame, frames);
        release();
    }

    static string State()
    {
        var player = UnityEngine.Object.FindObjectOfType<Player>();
        var where = player == null ? "none" : string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00}) hp={3}/{4}",
            player.transform.position.x, player.transform.position.y, player.transform.position.z, player.HitPoints, player.MaxHitPoints);
        return "scene=" + SceneManager.GetActiveScene().name + " player=" + where;
    }
}
