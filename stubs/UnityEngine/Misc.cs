// A plain stand-in of the Unity engine (not the engine): sound that only prints, sprites that are
// names, PlayerPrefs in a key=value file, the network state, waits and the UI parts the game uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Plays nothing: Play writes "sound NAME".</summary>
    public class AudioSource : Behaviour
    {
        public bool isPlaying => false;
        public float time => 0;

        public void Play() => Engine.output.WriteLine("sound " + name);
    }

    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>Reachable unless a test says otherwise.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>Kept in a key=value file outside the repo: PLAYERPREFS names it, else the user's data folder.</summary>
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, int> values = new Dictionary<string, int>();

        static PlayerPrefs() => Open(Environment.GetEnvironmentVariable("PLAYERPREFS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity-stand-in", "playerprefs.txt"));

        /// <summary>The host's part: reads the prefs from this file, which Save writes.</summary>
        public static void Open(string file)
        {
            path = Path.GetFullPath(file);
            values = File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1]))
                : new Dictionary<string, int>();
        }

        public static int GetInt(string key) => values.TryGetValue(key, out int v) ? v : 0;

        public static void SetInt(string key, int value) => values[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Nothing is selected: the example's buttons are clicked by its call command.</summary>
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        public GameObject currentSelectedGameObject => null;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is replaced at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}
