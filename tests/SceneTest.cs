using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Lays out a scene as the example does and plays it through the example's commands.</summary>
public abstract class SceneTest : IDisposable
{
    readonly string prefsFile = Path.GetTempFileName();
    readonly StringWriter output = new StringWriter();
    readonly Queue<Ragdoll> frozen = new Queue<Ragdoll>();
    int slots;

    protected string Output => output.ToString();

    protected void Start(string scene, params string[] prefs)
    {
        File.WriteAllLines(prefsFile, prefs);
        PlayerPrefs.Open(prefsFile);
        Engine.output = output;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Advertisement.result = ShowResult.Finished;
        Scenes.Register();
        UnityEngine.Random.InitState(1);
        Engine.Load(scene);
        Engine.Frame();
    }

    /// <summary>The prefs as saved to the file.</summary>
    protected int Saved(string key)
    {
        PlayerPrefs.Open(prefsFile);
        return PlayerPrefs.GetInt(key);
    }

    protected static GameObject Find(string name) => GameObject.Find(name);

    protected static T Script<T>() => Engine.Scene().Select(g => g.GetComponent<T>()).First(s => s != null);

    protected static string TextOf(string name) => Find(name).GetComponent<Text>().text;

    protected static int Count(string name) => Engine.Scene().Count(g => g.name == name);

    protected int Lines(string line) => Output.Split('\n').Count(l => l.TrimEnd() == line);

    protected static void Until(Func<bool> done)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 60 * 120, "timed out");
            Engine.Frame();
        }
    }

    /// <summary>The next thrown ragdoll, held still on screen; every ragdoll thrown is held in its own place.</summary>
    protected Ragdoll Next()
    {
        Until(() => frozen.Count > 0 || Engine.Scene().Any(Flying));
        foreach (GameObject g in Engine.Scene().Where(Flying).ToList())
        {
            g.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            g.transform.position = new Vector3(slots % 3 * 1.6f - 1.6f, 3.4f - slots / 3 % 4 * 2.4f, 0);
            slots++;
            frozen.Enqueue(g.transform.parent.GetComponent<Ragdoll>());
        }
        return frozen.Dequeue();
    }

    static bool Flying(GameObject g) => g.name == "Torso" && g.GetComponent<OnScreenDetection>() != null
        && g.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic && !g.transform.parent.GetComponent<Ragdoll>().leftScreen;

    protected static Vector3 OnScreen(Vector3 world)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(world);
        return new Vector3(v.x * Camera.main.pixelWidth, v.y * Camera.main.pixelHeight, 0);
    }

    protected static GameObject Part(Ragdoll ragdoll, string name) => ragdoll.torsoObject.transform.Find(name).gameObject;

    protected static GameObject Part(string ragdoll, string name) => Part(Find(ragdoll).GetComponent<Ragdoll>(), name);

    /// <summary>A swipe across the part, square to the line from the torso, reaching this far each side.</summary>
    protected static void Cut(GameObject part, float reach = 12)
    {
        Vector3 p = OnScreen(part.transform.position), d = (p - OnScreen(part.transform.parent.position)).normalized * reach;
        Program.Swipe(p.x + d.y, p.y - d.x, p.x - d.y, p.y + d.x);
    }

    /// <summary>One swipe through the head, both arms and both legs, in the figure's own units.</summary>
    protected static void CutAll(Ragdoll ragdoll)
    {
        Transform torso = ragdoll.torsoObject.transform;
        Program.Swipe(new[] { (-3.5f, 3.2f), (3.5f, 3.2f), (3.5f, 0.3f), (-3.5f, 0.3f), (-3.5f, -4f), (3.5f, -4f) }
            .Select(p => OnScreen(torso.TransformPoint(new Vector3(p.Item1, p.Item2, 0))))
            .SelectMany(p => new[] { p.x, p.y }).ToArray());
    }

    public void Dispose() => File.Delete(prefsFile);
}
