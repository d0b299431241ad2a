// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Transform): only the
// members the game's scripts call, behaving as Unity does where the scripts rely on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = Engine.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            Engine.Attach(clone, parent);
            return (T)map[original];
        }

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        /// <summary>
        /// This does nothing here; Unity moves the object out of its scene so that it survives
        /// scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.ActiveObjects().SelectMany(go => go.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, while Unity's constructor gives it a
            // plain Transform.
            Transform t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            Engine.roots.Add(this);
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            Engine.Register(component);
            if (activeInHierarchy) Engine.Awaken(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>The object itself (always searched), then its children depth first; inactive children
        /// are skipped.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            void Collect(GameObject go)
            {
                found.AddRange(go.components.OfType<T>());
                foreach (Transform child in go.transform.children)
                    if (child.gameObject.activeSelf) Collect(child.gameObject);
            }
            Collect(this);
            return found.ToArray();
        }

        /// <summary>Finds an active object by name.</summary>
        public static GameObject Find(string name) => Engine.ActiveObjects().FirstOrDefault(go => go.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        internal bool awoken, started, enabledCalled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (value == m_Enabled) return;
                m_Enabled = value;
                if (gameObject.activeInHierarchy && awoken) Engine.EnableChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, null));
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // World position is the plain sum of local positions; Unity also applies each parent's
            // scale and rotation.
            get => (parent == null ? Vector3.zero : parent.position) + localPosition;
            set => localPosition = value - (parent == null ? Vector3.zero : parent.position);
        }

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            Engine.Detach(gameObject);
            Engine.Link(gameObject, p);
            if (worldPositionStays) position = world;
            Engine.ActiveChanged(gameObject, was);
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>Searches children by name along a "/" path, inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public int GetSiblingIndex() => parent == null ? Engine.roots.IndexOf(gameObject) : parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // Objects without a parent keep their order here; Unity reorders root objects within
            // their scene.
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Clamp(index, 0, parent.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// The rect always starts at 0,0; in Unity it is offset by the pivot, so with the default
        /// centre pivot a 100 by 100 rect starts at -50,-50.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }
}
