// Stand-in for the Unity engine (UnityEngine): objects, components, hierarchy, messages,
// coroutines and the frame loop. No rendering; the host (host/) drives Engine.Frame().
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type[] Types;
        public RequireComponent(Type t0, Type t1 = null, Type t2 = null) { Types = new[] { t0, t1, t2 }.Where(t => t != null).ToArray(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class Object
    {
        internal bool destroyed;
        internal bool destroyPending;
        string _name;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Destroyed at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.destroyPending) return;
            obj.destroyPending = true;
            Engine.toDestroy.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Cloner.Clone(go);
            if (original is Component c)
            {
                var clone = Cloner.Clone(c.gameObject);
                int i = c.gameObject.components.IndexOf(c);
                return (T)(Object)clone.components[i];
            }
            // Unity's Instantiate copies any other object, such as a ScriptableObject; this stub
            // returns the original itself.
            return original;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        public Transform transform { get; internal set; }
        /// <summary>
        /// Unity throws when a tag that is not defined is set; this public field takes any string.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (var t in types) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in req.Types)
                    if (GetComponent(t) == null) AddComponent(t);
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour b) Engine.behaviours.Add(b);
        }

        void ReplaceTransform(Transform t)
        {
            var old = transform;
            t.gameObject = this;
            t.localPosition = old.localPosition;
            t.localScale = old.localScale;
            t.children.AddRange(old.children);
            foreach (var ch in t.children) ch.parentField = t;
            t.parentField = old.parentField;
            if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = t;
            components[components.IndexOf(old)] = t;
            transform = t;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>Depth first, in child order; children whose activeSelf is off are skipped unless
        /// includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            list.AddRange(GetComponents<T>());
            foreach (var ch in transform.children)
                if (includeInactive || ch.gameObject.activeSelf) ch.gameObject.Collect(list, includeInactive);
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= Engine.Call(mb, methodName, value, value != null);
            // Unity's default RequireReceiver option logs a missing receiver as an error, not a
            // warning.
            if (!received) Debug.LogWarning($"SendMessage {methodName} has no receiver on {name}");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public virtual Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool awoken, started, enabledCalled;
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) Engine.Enable(this); else Engine.Disable(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive object and logs an error; this
            // stub starts it anyway.
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.Step(co);
            if (!co.done) Engine.coroutines.Add(co);
            return co;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal float waitUntil;
        internal object waitingOn;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public override Transform transform => this;
        public Transform parent { get => parentField; set => SetParent(value, true); }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);

        public Vector3 position
        {
            // There is no rotation here; Unity's position also applies the parents' rotations.
            get => parentField == null ? localPosition : parentField.position + Vector3.Scale(parentField.lossyScale, localPosition);
            set
            {
                if (parentField == null) { localPosition = value; return; }
                var s = parentField.lossyScale;
                var d = value - parentField.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == parentField) return;
            var world = position;
            bool was = gameObject.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Engine.Activate(gameObject);
            else if (was && !now) Engine.Deactivate(gameObject);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector3 anchoredPosition3D;
    }

    /// <summary>The frame loop that the host runs, Unity's message order, and the main-thread queue.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Raised for every exception a script throws; the engine logs it and goes on.</summary>
        public static event Action<Exception> ExceptionThrown;

        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>Runs an action on the main thread at the start of the next frame; thread-safe.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>One frame: queued actions, Start, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Frame()
        {
            float now = (float)clock.Elapsed.TotalSeconds;
            Time.deltaTime = Time.frameCount == 0 ? 0f : Math.Min(now - Time.time, 0.333f);
            Time.time = now;
            Time.frameCount++;
            Input.BeginFrame();

            var running = coroutines.ToArray(); // one started during this frame resumes on the next, as in Unity
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--) Guard(a);
            for (int pass = 0; pass < 4; pass++)
            {
                var pending = behaviours.Where(b => !b.started && b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy).ToList();
                if (pending.Count == 0) break;
                foreach (var b in pending)
                    if (!b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
            }
            foreach (var b in behaviours.ToArray())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
            foreach (var co in running)
            {
                if (co.done) continue;
                if (co.waitingOn is Coroutine w && !w.done) continue;
                if (co.waitingOn is CustomYieldInstruction cy && cy.keepWaiting) continue;
                if (Time.time < co.waitUntil) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var b in behaviours.ToArray())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "LateUpdate");
            Input.EndFrame();
            FlushDestroyed();
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var b in behaviours.ToArray())
                if (b is MonoBehaviour && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused, true);
        }

        public static void FlushDestroyed()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in list)
                {
                    if (o.destroyed) continue;
                    // Unity reports an error when a Transform is destroyed; this stub drops such a
                    // request silently.
                    if (o is GameObject go) DestroyObject(go);
                    else if (o is Component c && !(c is Transform)) DestroyComponent(c);
                }
            }
        }

        static void DestroyObject(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            foreach (var ch in go.transform.children.ToArray()) DestroyObject(ch.gameObject);
            foreach (var c in go.components.ToArray()) DestroyComponent(c, false);
            go.transform.parentField?.children.Remove(go.transform);
            go.transform.parentField = null;
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c, bool disable = true)
        {
            if (c is Behaviour b)
            {
                if (disable && b.enabledCalled) Disable(b);
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
                foreach (var co in coroutines.Where(x => x.owner == b)) co.done = true;
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b && !b.destroyed && go.activeInHierarchy) Awaken(b);
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelf && go.activeInHierarchy) Activate(ch.gameObject);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b) { b.enabledCalled = true; Call(b, "OnEnable"); }

        internal static void Disable(Behaviour b)
        {
            b.enabledCalled = false;
            Call(b, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelf) Deactivate(ch.gameObject);
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b && b.enabledCalled) Disable(b);
            foreach (var co in coroutines.Where(x => x.owner != null && x.owner.gameObject == go)) co.done = true;
        }

        /// <summary>Calls a message method (any visibility) if the type has one; false if not.</summary>
        internal static bool Call(object target, string name, object arg = null, bool withArg = false)
        {
            var key = (target.GetType(), name, withArg ? 1 : 0);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (withArg ? 1 : 0));
                methods[key] = m;
            }
            if (m == null) return false;
            try { m.Invoke(target, withArg ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            Debug.LogException(e);
            ExceptionThrown?.Invoke(e);
        }

        /// <summary>Runs a coroutine until its next yield; nested enumerators run in place.</summary>
        internal static void Step(Coroutine co)
        {
            co.waitingOn = null;
            co.waitUntil = 0;
            while (!co.done)
            {
                if (co.owner.destroyed) { co.done = true; return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.waitUntil = Time.time + w.seconds; return;
                    case Coroutine c: co.waitingOn = c; return;
                    case CustomYieldInstruction cy: co.waitingOn = cy; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    default: return;
                }
            }
        }
    }

    /// <summary>Instantiate: clones a hierarchy; serialized references into the original point at
    /// the clone's own objects; events and runtime state start fresh.</summary>
    static class Cloner
    {
        public static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(original, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component oc && !(oc is Transform))
                    CopyFields(oc, (Component)pair.Value, map);
            if (root.activeSelf) Engine.Activate(root);
            return root;
        }

        static GameObject CopyTree(GameObject o, Transform parent, Dictionary<Object, Object> map)
        {
            // Unity gives the root clone a "(Clone)" suffix; this stub keeps the original name.
            var go = new GameObject(o.name, o.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = o.tag;
            go.activeSelfField = o.activeSelf;
            map[o] = go;
            map[o.transform] = go.transform;
            go.transform.localPosition = o.transform.localPosition;
            go.transform.localScale = o.transform.localScale;
            if (o.transform is RectTransform ro && go.transform is RectTransform rc)
            {
                rc.sizeDelta = ro.sizeDelta;
                rc.anchoredPosition3D = ro.anchoredPosition3D;
            }
            if (parent != null) { go.transform.parentField = parent; parent.children.Add(go.transform); }
            foreach (var c in o.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (var ch in o.transform.children) CopyTree(ch.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.GetValue(from) is Events.UnityEventBase ev)
                    {
                        if (f.GetValue(to) is Events.UnityEventBase fresh)
                            foreach (var call in ev.persistentCalls)
                                fresh.AddPersistentListener((Object)Map(call.Target, map), call.MethodName, call.Argument);
                        continue;
                    }
                    f.SetValue(to, Map(f.GetValue(from), map));
                }
        }

        static object Map(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Map(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(Map(x, map));
                    return list;
                // Other reference values, such as instances of [Serializable] classes, are shared
                // with the original here; Unity's Instantiate gives the clone its own copy.
                default: return v;
            }
        }
    }
}
