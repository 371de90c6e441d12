// The start: it does the Unity host's part. It lays out a scene from the game's own components
// (Scenes.cs) and plays it from typed commands, one a line, until the input ends:
//   wait S              play S seconds
//   swipe X1 Y1 [X2 Y2 ...]  press, drag through the points (screen pixels), release
//   call METHOD [ARG]   what a button click or an animation event does
//   show                the active objects as a tree
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const int FramesPerSwipeStep = 4;

    public static void Main(string[] args)
    {
        Scenes.Register();
        if (args.Length > 1) UnityEngine.Random.InitState(int.Parse(args[1]));
        Engine.Load(args.Length > 0 ? args[0] : "Menu");
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null) Run(line);
        // Unity writes the prefs out on quitting too.
        PlayerPrefs.Save();
    }

    public static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        if (w[0] == "wait") Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
        else if (w[0] == "swipe") Swipe(w.Skip(1).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray());
        else if (w[0] == "call") Call(w[1], w.Length > 2 ? w[2] : null);
        else if (w[0] == "show") Show();
        else Engine.output.WriteLine("commands: wait S | swipe X1 Y1 [X2 Y2 ...] | call METHOD [ARG] | show");
    }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Frame();
    }

    public static void Swipe(params float[] points)
    {
        Input.mousePosition = new Vector3(points[0], points[1], 0);
        Input.mouseButton = true;
        Engine.Frame();
        for (int i = 2; i + 1 < points.Length; i += 2)
        {
            Vector3 from = Input.mousePosition, to = new Vector3(points[i], points[i + 1], 0);
            for (int f = 1; f <= FramesPerSwipeStep; f++)
            {
                Input.mousePosition = from + (to - from) * ((float)f / FramesPerSwipeStep);
                Engine.Frame();
            }
        }
        Input.mouseButton = false;
        Engine.Frame();
    }

    /// <summary>Calls the public method of the first active script that has one, then plays a frame.</summary>
    public static void Call(string method, string arg)
    {
        object[] args = arg == null ? new object[0] : new object[] { int.TryParse(arg, out int n) ? n : arg };
        Type[] types = args.Select(a => a.GetType()).ToArray();
        foreach (MonoBehaviour script in Engine.Scene().SelectMany(g => g.GetComponents<MonoBehaviour>()))
        {
            MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, types);
            if (m == null) continue;
            m.Invoke(script, args);
            Engine.Frame();
            return;
        }
        Engine.output.WriteLine("no active script has " + method);
    }

    public static void Show()
    {
        foreach (GameObject root in Engine.roots.ToArray()) Show(root, 0);
    }

    /// <summary>A line an object: its Text, its Image's sprite and, with a collider, its screen position.</summary>
    static void Show(GameObject g, int depth)
    {
        if (!g.activeSelf) return;
        string line = Describe(g);
        // Objects with nothing to show below them (corners, joints, blood) are left out.
        if (line == g.name && !Engine.Active(g).Any(x => Describe(x) != x.name)) return;
        Engine.output.WriteLine(new string(' ', depth * 2) + line);
        foreach (Transform child in g.transform) Show(child.gameObject, depth + 1);
    }

    static string Describe(GameObject g)
    {
        string line = g.name;
        Text text = g.GetComponent<Text>();
        if (text != null) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        Image image = g.GetComponent<Image>();
        if (image != null && image.sprite != null) line += " [" + image.sprite.name + "]";
        if (g.GetComponent<Collider2D>() != null)
        {
            Vector3 v = Camera.main.WorldToViewportPoint(g.transform.position);
            line += string.Format(CultureInfo.InvariantCulture, " at {0:0} {1:0}", v.x * Camera.main.pixelWidth, v.y * Camera.main.pixelHeight);
        }
        return line;
    }
}
