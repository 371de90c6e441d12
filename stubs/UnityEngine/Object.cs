// A plain stand-in of the Unity engine (not the engine): objects, components and the transform
// hierarchy, with only the members the game's scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static GameObject Instantiate(GameObject original) => Instantiate(original, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Deep-copies the object with its children and components; references among the copied
        /// parts point at the copies, all others stay as they are.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            foreach (GameObject g in Engine.Tree(original))
            {
                map[g] = (Object)g.MemberwiseClone();
                foreach (Component c in g.components) map[c] = (Object)c.MemberwiseClone();
            }
            foreach (Object copied in map.Values) Relink(copied, map);
            var copy = (GameObject)map[original];
            copy.name = original.name + "(Clone)";
            copy.transform.parentTransform = null;
            Engine.roots.Add(copy);
            copy.transform.SetParent(parent, false);
            return copy;
        }

        static void Relink(Object copied, Dictionary<Object, Object> map)
        {
            if (copied is MonoBehaviour b) b.started = false;
            for (Type t = copied.GetType(); t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(copied);
                    if (v is Object o && map.TryGetValue(o, out Object m)) f.SetValue(copied, m);
                    else if (v is Array || v is IList && v.GetType().IsGenericType)
                    {
                        IList own = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
                        for (int i = 0; i < own.Count; i++)
                            if (own[i] is Object e && map.TryGetValue(e, out Object n)) own[i] = n;
                        f.SetValue(copied, own);
                    }
                }
            }
        }

        public static void Destroy(Object obj, float t = 0f) => Engine.Later(t, () => Engine.Kill(obj));
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
            Engine.roots.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only flips the flag here; Unity's SetActive also calls OnEnable and OnDisable, which
        /// this stub never sends.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>The host's part: attaches a component made with its fields set.</summary>
        public T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => Engine.Active(this).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();

        /// <summary>
        /// A name with slashes is matched whole here, while Unity reads it as a path.
        /// </summary>
        public static GameObject Find(string name) => Engine.Scene().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it calls no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Returns nothing here, unlike Unity, which returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        /// <summary>
        /// Writes to Engine.output rather than to Unity's console log.
        /// </summary>
        public static void print(object message) => Engine.output.WriteLine(message);
    }

    /// <summary>Position, rotation about z (in degrees) and scale, each local to the parent.</summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal float localAngle;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;

        float worldAngle => localAngle + (parent == null ? 0 : parent.worldAngle);
        internal float lossyScale => Math.Abs(localScale.x) * (parent == null ? 1 : parent.lossyScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, worldAngle);
            set => localAngle = value.angle - (parent == null ? 0 : parent.worldAngle);
        }

        public Vector3 up => Vector3.Rotate(new Vector3(0, 1, 0), worldAngle);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = Vector3.Rotate(new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z), localAngle) + localPosition;
            return parent == null ? s : parent.TransformPoint(s);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parent != null) p = parent.InverseTransformPoint(p);
            Vector3 r = Vector3.Rotate(p - localPosition, -localAngle);
            return new Vector3(r.x / localScale.x, r.y / localScale.y, r.z / localScale.z);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            float angle = worldAngle, scale = lossyScale;
            if (parent != null) parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else Engine.roots.Add(gameObject);
            if (!worldPositionStays) return;
            position = pos;
            localAngle = angle - (p == null ? 0 : p.worldAngle);
            localScale = localScale * (scale / lossyScale);
        }

        /// <summary>
        /// Matches only a direct child's whole name, unlike Unity, which also reads a name with
        /// slashes as a path down the hierarchy.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
