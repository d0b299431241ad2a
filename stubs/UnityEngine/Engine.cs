// Stand-in for the Unity engine's player loop: life cycle messages, the frame, coroutines and
// deferred destruction. Unity has no such public class; the Player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Routine> coroutines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        private sealed class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public float resumeAt;
            public int frame;
            public Coroutine handle = new Coroutine();
        }

        /// <summary>Unloads everything, as a fresh start of the program would.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) MarkDestroyed(go);
            roots.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
        }

        /// <summary>One frame: pending Starts, Updates, coroutines, then the frame's Destroy calls.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            for (bool any = true; any;)
            {
                any = false;
                foreach (Behaviour b in pendingStart.ToArray())
                {
                    if (b.destroyed) pendingStart.Remove(b);
                    else if (b.enabled && b.awoken && b.gameObject.activeInHierarchy)
                    {
                        pendingStart.Remove(b);
                        b.started = any = true;
                        // An IEnumerator Start is only invoked here and its returned iterator is
                        // dropped, so none of its body runs; Unity runs such a Start as a
                        // coroutine.
                        Call(b, "Start");
                    }
                }
            }

            // Update is the only per-frame message sent here; Unity also sends LateUpdate,
            // FixedUpdate and other loop messages, which never run in this stub.
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");

            foreach (Routine r in coroutines.ToArray())
            {
                if (r.handle.done) continue;
                // Only the owner's GameObject is checked, so a coroutine keeps running after its
                // component alone is destroyed; Unity stops the coroutines of a destroyed
                // MonoBehaviour.
                if (!r.owner.gameObject.activeInHierarchy) r.handle.done = true;
                else if (Ready(r)) Advance(r);
            }
            coroutines.RemoveAll(r => r.handle.done);

            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go)
                {
                    if (go.activeInHierarchy) Disable(go);
                    foreach (Behaviour b in Tree(go, false).SelectMany(o => o.components).OfType<Behaviour>().ToArray())
                        if (b.awoken) Call(b, "OnDestroy");
                    Detach(go);
                    MarkDestroyed(go);
                }
                else if (obj is Component c)
                {
                    if (c is Behaviour b && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                    if (c is Behaviour a && a.awoken) Call(a, "OnDestroy");
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
        }

        public static void Destroy(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        /// <summary>Active objects of the scene, depth first.</summary>
        public static IEnumerable<GameObject> ActiveObjects() => roots.ToArray().SelectMany(r => Tree(r, true));

        private static IEnumerable<GameObject> Tree(GameObject go, bool activeOnly)
        {
            if (activeOnly && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject o in Tree(child.gameObject, activeOnly)) yield return o;
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (GameObject o in Tree(go, false).ToArray())
            {
                o.destroyed = true;
                foreach (Component c in o.components)
                {
                    c.destroyed = true;
                    if (c is Behaviour b) behaviours.Remove(b);
                }
            }
        }

        internal static void Register(Component c)
        {
            if (c is Behaviour b)
            {
                behaviours.Add(b);
                pendingStart.Add(b);
            }
        }

        /// <summary>Awake once, then OnEnable if enabled.</summary>
        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void EnableChanged(Behaviour b)
        {
            if (b.enabled) Awaken(b);
            else if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                foreach (GameObject o in Tree(go, true).ToArray())
                    foreach (Component c in o.components.ToArray()) Awaken(c);
            }
            else if (wasActive && !now) Disable(go);
        }

        private static void Disable(GameObject go)
        {
            foreach (GameObject o in Tree(go, false).ToArray())
                foreach (Behaviour b in o.components.OfType<Behaviour>().ToArray())
                    if (b.enabledCalled)
                    {
                        b.enabledCalled = false;
                        Call(b, "OnDisable");
                    }
            // Coroutines stop with their object.
            foreach (Routine r in coroutines)
                if (!r.owner.gameObject.activeInHierarchy || r.owner.destroyed) r.handle.done = true;
        }

        internal static void Detach(GameObject go)
        {
            Transform p = go.transform.parentTransform;
            if (p is null) roots.Remove(go);
            else p.children.Remove(go.transform);
            go.transform.parentTransform = null;
        }

        internal static void Link(GameObject go, Transform p)
        {
            if (p is null) roots.Add(go);
            else p.children.Add(go.transform);
            go.transform.parentTransform = p;
        }

        /// <summary>Puts a clone into the scene: registers its components, then wakes it if active.</summary>
        internal static void Attach(GameObject clone, Transform parent)
        {
            Link(clone, parent);
            foreach (GameObject o in Tree(clone, false).ToArray())
                foreach (Component c in o.components) Register(c);
            ActiveChanged(clone, false);
        }

        /// <summary>Clones a hierarchy with its components' serialized fields; references into the
        /// original hierarchy point into the clone.</summary>
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject Build(GameObject s)
            {
                GameObject go = new GameObject(s.name, s.activeSelf);
                map[s] = go;
                foreach (Component c in s.components)
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.gameObject = go;
                    go.components.Add(n);
                    map[c] = n;
                    pairs.Add((c, n));
                }
                foreach (Transform child in s.transform.children)
                    Link(Build(child.gameObject), go.transform);
                return go;
            }
            GameObject root = Build(source);
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, map);
            return root;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform ft)
            {
                Transform tt = (Transform)to;
                tt.localPosition = ft.localPosition;
                tt.localScale = ft.localScale;
                ((RectTransform)tt).sizeDelta = ((RectTransform)ft).sizeDelta;
                return;
            }
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        private static bool Serialized(Type t) =>
            t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && Serialized(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]))
            || (!t.IsGenericType && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false));

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a:
                    Array copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                    return copy;
                case UnityEventBase e:
                    return e.Clone(v => Remap(v, map));
                case IList list:
                    // A list is copied with the same elements and none of them is remapped, so
                    // references in a List field still point into the original hierarchy; Unity's
                    // Instantiate remaps them into the clone.
                    return Activator.CreateInstance(list.GetType(), list);
                default:
                    // An instance of a [Serializable] class is returned as is, so the clone and
                    // the original share it; Unity gives the clone its own copy.
                    return value;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        /// <summary>Sends a message found by name; an exception is logged and the frame goes on, as in Unity.</summary>
        private static void Call(Behaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m != null) Invoke(m, b, null);
        }

        /// <summary>Calls a method by reflection and logs its own exception, not the reflection wrapper.</summary>
        internal static void Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner };
            r.stack.Push(routine);
            Advance(r);
            if (!r.handle.done) coroutines.Add(r);
            return r.handle;
        }

        private static void Advance(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!moved)
                {
                    r.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wait = top.Current;
                r.frame = Time.frameCount;
                if (r.wait is WaitForSeconds w) r.resumeAt = Time.time + w.seconds;
                return;
            }
            r.handle.done = true;
        }

        private static bool Ready(Routine r)
        {
            switch (r.wait)
            {
                case WaitForSeconds _: return Time.time >= r.resumeAt - 1e-4f;
                case WaitWhile w: return !w.predicate();
                case AsyncOperation op: return op.isDone;
                // Any other yielded value, a Coroutine handle included, resumes on the next Step;
                // in Unity, yielding a Coroutine waits until that coroutine finishes.
                default: return Time.frameCount > r.frame;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }
}
