// A plain stand-in of the Unity engine's player loop (not the engine): the host's part, which the
// example and the tests drive. One frame runs Start for new scripts, the physics step, Update,
// coroutines, due Destroys and a requested scene load, in that order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Where print, "sound NAME" and "scene NAME" lines go.</summary>
        public static TextWriter output = Console.Out;

        /// <summary>The scenes by name: each lays out its objects.</summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>The scene's top objects; an object kept out of it is a prefab.</summary>
        public static List<GameObject> roots = new List<GameObject>();

        internal static double time;
        internal static string sceneToLoad;
        static int frame;
        static List<(double due, Action act)> timers = new List<(double, Action)>();
        static List<Routine> routines = new List<Routine>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public double time;
        }

        /// <summary>Takes an object out of the scene, as a prefab: never started, updated or found.</summary>
        public static GameObject Prefab(GameObject g)
        {
            roots.Remove(g);
            return g;
        }

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.SelectMany(c => Tree(c.gameObject)));

        public static IEnumerable<GameObject> Active(GameObject g) =>
            g.activeSelf ? new[] { g }.Concat(g.transform.children.SelectMany(c => Active(c.gameObject))) : Enumerable.Empty<GameObject>();

        /// <summary>The scene's active objects, parents before their children.</summary>
        public static List<GameObject> Scene() => roots.SelectMany(Active).ToList();

        static List<MonoBehaviour> Scripts() => Scene().SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();

        static bool Live(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Send(Component target, string message, params object[] args) =>
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

        internal static void Send(GameObject target, string message, object arg)
        {
            foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>()) if (Live(b)) Send(b, message, arg);
        }

        public static void Frame(float dt = 1 / 60f)
        {
            frame++;
            time += dt;
            Time.deltaTime = dt;
            foreach (MonoBehaviour b in Scripts())
                if (!b.started && Live(b)) { b.started = true; Send(b, "Start"); }
            Physics2D.Step(dt);
            foreach (MonoBehaviour b in Scripts()) if (b.started && Live(b)) Send(b, "Update");
            foreach (Routine r in routines.ToArray())
            {
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (frame >= r.frame && time + 1e-6 >= r.time && !Advance(r)) routines.Remove(r);
            }
            foreach (var timer in timers.Where(t => t.due <= time + 1e-6).ToList())
            {
                timers.Remove(timer);
                timer.act();
            }
            Input.EndFrame();
            if (sceneToLoad != null) Load(sceneToLoad);
        }

        /// <summary>Clears the scene and lays out the one of that name.</summary>
        public static void Load(string name)
        {
            foreach (GameObject g in roots.ToArray()) Kill(g);
            routines.Clear();
            timers.Clear();
            sceneToLoad = null;
            output.WriteLine("scene " + name);
            scenes[name]();
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var r = new Routine { owner = owner, steps = steps };
            if (Advance(r)) routines.Add(r);
        }

        internal static void StopCoroutines(MonoBehaviour owner) => routines.RemoveAll(r => r.owner == owner);

        /// <summary>Runs the coroutine to its next yield: null waits a frame, WaitForSeconds its time.</summary>
        static bool Advance(Routine r)
        {
            if (!r.steps.MoveNext()) return false;
            r.frame = frame + 1;
            r.time = r.steps.Current is WaitForSeconds w ? time + w.seconds : 0;
            return true;
        }

        internal static void Later(float seconds, Action act) => timers.Add((time + seconds, act));

        internal static void Kill(Object obj)
        {
            if (!obj) return;
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)obj;
            foreach (GameObject x in Tree(g).ToList())
            {
                x.destroyed = true;
                foreach (Component part in x.components) part.destroyed = true;
            }
            if (g.transform.parentTransform != null) g.transform.parentTransform.children.Remove(g.transform);
            else roots.Remove(g);
        }
    }
}
