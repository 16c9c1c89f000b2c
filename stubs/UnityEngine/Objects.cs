// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms.
// Unity is not rebuilt here; this plain stand-in only lets the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        internal virtual bool Alive => !destroyed;

        public static implicit operator bool(Object o) => o != null && o.Alive;

        /// <summary>
        /// Returns the bare name in this stub; Unity's ToString adds the type in parentheses after
        /// the name.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Engine.toDestroy.Add(obj);

        public static void Destroy(Object obj, float t) => Engine.timedDestroy.Add((Time.time + t, obj));

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component).gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.persistent = true;
        }

        // Copies the whole hierarchy with its components and field values; references that led inside the
        // original hierarchy lead inside the copy.
        static T Clone<T>(T original, Transform parent, bool place = false, Vector3 position = default, Quaternion rotation = default) where T : Object
        {
            GameObject root = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CopyObject(root, map, pairs);
            foreach (var (from, to) in pairs)
            {
                for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
                {
                    bool own = t.Assembly != typeof(Object).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // For script types only public fields are copied, so private fields marked
                        // SerializeField are skipped, though Unity copies them; and a List or
                        // other non-array object is shared with the original rather than copied as
                        // Unity does for serializable ones.
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || (own && !f.IsPublic)) continue;
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
            if (parent != null) copy.transform.SetParent(parent);
            if (place)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            if (!Engine.loading && copy.activeInHierarchy) Engine.Activate(copy);
            return (T)map[original];
        }

        static GameObject CopyObject(GameObject from, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // The copy keeps the original's name, whereas Unity's Instantiate appends "(Clone)" to
            // the root's name.
            var go = new GameObject(from.name) { tag = from.tag, layer = from.layer, active = from.active };
            map[from] = go;
            go.transform.localPosition = from.transform.localPosition;
            go.transform.localRotation = from.transform.localRotation;
            go.transform.localScale = from.transform.localScale;
            map[from.transform] = go.transform;
            foreach (Component c in from.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.owner = go;
                go.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in from.transform.children)
                CopyObject(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool persistent;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { owner = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy && !Engine.loading)
            {
                if (was) Engine.Deactivate(this); else Engine.Activate(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (c is T t) found.Add(t);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, found);
        }

        // host: builds scenes and prefabs
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponentOfType(r.type) == null) AddComponent(r.type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (!Engine.loading && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        Component GetComponentOfType(Type type) => components.Find(type.IsInstanceOfType);

        /// <summary>
        /// An undefined tag just finds nothing and returns null here, whereas Unity throws for a
        /// tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.Find(go => go.tag == tag && go.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        internal override bool Alive => !destroyed && owner.Alive;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && owner.activeInHierarchy && value != onEnabled)
                {
                    onEnabled = value;
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        [NonSerialized] internal bool awoken, started, onEnabled;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts the coroutine even on an inactive game object, where Unity logs an error and
        /// starts nothing.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.coroutines.ForEach(c => { if (c.owner == this) c.done = true; });

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            // Only the child lists change: unlike Unity, moving under an inactive parent or out
            // from under one sends no OnDisable or OnEnable.
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            // Only position and rotation are kept here; Unity's SetParent also keeps the world
            // scale when worldPositionStays is true.
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        internal Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is dropped, unlike Unity, which keeps it in a header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : PropertyAttribute
    {
        /// <summary>
        /// The height is dropped, unlike Unity, which keeps it in a height field.
        /// </summary>
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}

namespace UnityEngine.Profiling
{
    // Only imported by the scripts; this empty type lets the namespace exist.
    public static class Profiler { }
}
