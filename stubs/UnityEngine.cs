// Stand-in for the engine's core (UnityEngine): objects, components, transforms, coroutines and the
// player loop. Unity does not run here; Engine is the host's handle on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's object model and player loop: components register in one list,
    /// Instantiate clones a hierarchy and remaps references into it, and Engine.Frame runs Awake,
    /// Start, network ticks, Update and coroutines in that order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // A destroyed object tests false, as in the engine.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = source.CloneTree(map, parent);
            // References inside the copied hierarchy point at the copies.
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        switch (f.GetValue(c))
                        {
                            case Object o when map.TryGetValue(o, out var m): f.SetValue(c, m); break;
                            case Fusion.INetworkState s: f.SetValue(c, s.Copy()); break;
                        }
            foreach (var b in copy.GetComponentsInChildren<MonoBehaviour>()) Engine.Awake(b);
            return (T)map[original];
        }

        public static void Destroy(Object o)
        {
            // Destruction takes effect at once and calls no OnDestroy, while the engine defers it
            // to the end of the frame.
            if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); Engine.components.Remove(c); return; }
            var go = (GameObject)o;
            go.transform.parent = null;
            foreach (var x in go.GetComponentsInChildren<Component>()) { x.destroyed = x.gameObject.destroyed = true; Engine.components.Remove(x); }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.components.Where(c => c && c.gameObject.activeInHierarchy).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        bool active = true;
        public Transform transform { get; }
        public int layer;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake runs here until the next Frame, while the engine calls Awake on an active
            // object as soon as the component is added.
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();

        public static GameObject Find(string name) =>
            Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;

        internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(map.Count == 0 ? name + "(Clone)" : name) { layer = layer, active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (var c in components.Skip(1))
            {
                var cc = c.Clone();
                cc.gameObject = copy;
                copy.components.Add(cc);
                Engine.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children.ToList()) child.gameObject.CloneTree(map, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// This shallow copy shares lists and other reference fields with the original and copies
        /// private fields too, while the engine's Instantiate copies serialized fields into new
        /// objects.
        /// </summary>
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        Transform parentTransform;
        Vector3 euler;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// The getter returns the last value set, so it goes stale once localRotation is set, while
        /// the engine derives it from the rotation.
        /// </summary>
        public Vector3 localEulerAngles { get => euler; set { euler = value; localRotation = Quaternion.Euler(value); } }

        // Setting the parent keeps the world position and rotation, as in the engine.
        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform value, bool worldPositionStays)
        {
            var (p, r) = (position, rotation);
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            if (worldPositionStays) SetPositionAndRotation(p, r);
        }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) is null) return null;
            return t;
        }
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new();
        internal MonoBehaviour owner;
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
    public class WaitForEndOfFrame { }
    public class WaitUntil { internal readonly Func<bool> predicate; public WaitUntil(Func<bool> predicate) => this.predicate = predicate; }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>The player loop that the host drives, one call a frame.</summary>
    public static class Engine
    {
        internal static readonly List<Component> components = new();
        static readonly List<Coroutine> routines = new();
        static readonly HashSet<MonoBehaviour> awoken = new(), started = new();

        /// <summary>Unloads everything, as before a new scene in a fresh process.</summary>
        public static void Reset()
        {
            components.Clear(); routines.Clear(); awoken.Clear(); started.Clear();
            Time.time = 0; Time.frameCount = 0;
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            Input.Clear();
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime; Time.time += deltaTime; Time.frameCount++;
            var live = components.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy).ToList();
            foreach (var b in live) Awake(b);
            foreach (var b in live) if (b && started.Add(b) && Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
            foreach (var b in live.OfType<Fusion.NetworkBehaviour>()) if (b && b.Object && b.Runner) Catch(b.FixedUpdateNetwork);
            // Only Awake, Start and Update are called by name; LateUpdate, FixedUpdate, OnEnable
            // and OnDestroy never run, unlike in the engine.
            foreach (var b in live) if (b && b.gameObject.activeInHierarchy) Call(b, "Update");
            Step(false);
            Step(true);
            Input.Clear();
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.gameObject.activeInHierarchy && awoken.Add(b)) Call(b, "Awake");
        }

        static object Call(MonoBehaviour b, string message)
        {
            var m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object result = null;
            if (m != null) Catch(() => result = m.Invoke(b, null));
            return result;
        }

        // The engine logs an exception of a script and goes on with the frame.
        static void Catch(Action a)
        {
            try { a(); }
            catch (Exception e) { Console.Error.WriteLine((e as TargetInvocationException)?.InnerException ?? e); }
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r;
        }

        static void Advance(Coroutine r)
        {
            while (r.stack.Count > 0)
            {
                var e = r.stack.Peek();
                bool more = false;
                Catch(() => more = e.MoveNext());
                if (!more) { r.stack.Pop(); continue; }
                if (e.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.wait = e.Current;
                r.frame = Time.frameCount;
                if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
                return;
            }
            r.done = true;
            routines.Remove(r);
        }

        static bool Ready(Coroutine r, bool endOfFrame) => r.wait switch
        {
            WaitForEndOfFrame => endOfFrame,
            _ when endOfFrame || r.frame == Time.frameCount => false,
            WaitForSeconds => Time.time + 1e-4f >= r.until,
            WaitUntil u => u.predicate(),
            Coroutine c => c.done,
            _ => true,
        };

        static void Step(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (!r.done && Ready(r, endOfFrame)) Advance(r);
        }
    }
}
