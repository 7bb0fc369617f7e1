// Stand-in for the Unity engine (not Unity itself): objects, components and the hierarchy,
// with only the members that the game's scripts and the example host call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        static int count;
        internal readonly int id = ++count;
        internal bool destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original) where T : Object => Host.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Host.Clone(original, position, rotation);
        public static void Destroy(Object obj)
        {
            if (obj != null) Host.destroys.Add(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        bool active = true;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; }

        /// <summary>Built while the host builds a scene, the object is in that scene; built at any other time, it is a prefab.</summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            inScene = Host.building;
            if (inScene) Host.roots.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Host.ActiveChanged(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            if (inScene && activeInHierarchy) Host.Awake(this);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public static GameObject Find(string name)
        {
            foreach (var g in Host.Objects())
                if (g.name == name) return g;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>A child keeps its place relative to its parent: world = parent position + parent rotation * local.</summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { set => rotation = Quaternion.Euler(value.x, value.y, value.z); }

        /// <summary>Moves along the object's own rotated axes.</summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>A direct child by name, inactive ones too.</summary>
        public Transform Find(string n) => children.Find(c => c.name == n);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            if (parent != null) parent.children.Remove(this);
            else Host.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else if (gameObject.inScene) Host.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield at once; it stops when the object is deactivated or destroyed.</summary>
        public void StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Host.Method(GetType(), methodName).Invoke(this, null));
        /// <summary>Calls the named method, private too, after that much game time.</summary>
        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Host.clock + time));
    }
}
