// Stand-in for the Unity engine (not Unity itself): the player loop that the host (example/,
// tests) drives one frame at a time, the scenes and resources it registers, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float Step = 0.02f;
        internal static double clock;
        internal static int frame;
        internal static bool building, overUI, click;
        public static bool quit;
        internal static string sceneToLoad;
        internal static AsyncOperation asyncLoad;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroys = new List<Object>();
        internal static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<GameObject> hovered = new HashSet<GameObject>();

        class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public double until;
            public int frame;
            public bool done;
        }

        /// <summary>A fresh engine: no scene, no registrations, the clock at 0, and the data folder the host names.</summary>
        public static void Reset(string dataPath)
        {
            Application.dataPath = dataPath;
            Directory.CreateDirectory(dataPath + "/StreamingAssets");
            clock = frame = 0;
            Time.timeScale = 1;
            quit = building = overUI = click = false;
            sceneToLoad = null;
            asyncLoad = null;
            roots.Clear(); destroys.Clear(); invokes.Clear(); resources.Clear(); scenes.Clear(); routines.Clear();
            contacts.Clear(); hovered.Clear();
        }

        public static void AddScene(string name, Action build) => scenes[name] = build;
        public static void AddResource(string name, Object prefab) => resources[name] = prefab;

        /// <summary>The active objects of the loaded scene, parents before children.</summary>
        public static IEnumerable<GameObject> Objects() => roots.ToList().SelectMany(r => Tree(r, true));

        internal static IEnumerable<GameObject> Tree(GameObject g, bool activeOnly)
        {
            if (activeOnly && !g.activeSelf) yield break;
            yield return g;
            foreach (var c in g.transform.children.ToList())
                foreach (var d in Tree(c.gameObject, activeOnly)) yield return d;
        }

        internal static List<Collider2D> Colliders() => Objects().SelectMany(g => g.components.OfType<Collider2D>()).ToList();

        static List<MonoBehaviour> Behaviours() => Objects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject.inScene && b.gameObject.activeInHierarchy;

        /// <summary>Moves the mouse to a world point and clicks there, outside the UI, for one frame.</summary>
        public static void Click(Vector2 point)
        {
            Input.mousePosition = point;
            click = true;
            Frame();
        }

        /// <summary>
        /// One frame: Start, the UI press (the pointer over the UI for the frame), trigger messages,
        /// mouse enter/exit, Update, coroutines, due Invokes, end-of-frame coroutines, then the
        /// destroys and the scene load asked for.
        /// </summary>
        public static void Frame(Action press = null)
        {
            frame++;
            clock += Time.deltaTime;
            foreach (var b in Behaviours())
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            if (press != null)
            {
                overUI = true;
                Run(press);
            }
            Triggers();
            Hover();
            foreach (var b in Behaviours())
                if (b.started && Live(b)) Send(b, "Update");
            Routines(false);
            foreach (var call in invokes.Where(i => clock >= i.at - 1e-6).ToList())
            {
                invokes.Remove(call);
                if (!call.owner.destroyed) Send(call.owner, call.method);
            }
            Routines(true);
            overUI = click = false;
            foreach (var o in destroys.ToList()) Kill(o);
            destroys.Clear();
            if (sceneToLoad != null || asyncLoad != null && asyncLoad.allowSceneActivation)
            {
                var op = asyncLoad;
                Load(sceneToLoad ?? op.scene);
                if (op != null) op.isDone = true;
            }
        }

        static void Load(string name)
        {
            foreach (var g in roots.ToList()) Kill(g);
            sceneToLoad = null;
            asyncLoad = null;
            routines.Clear(); invokes.Clear(); contacts.Clear(); hovered.Clear();
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            foreach (var g in roots.ToList()) Awake(g);
        }

        static void Kill(Object o)
        {
            if (o is GameObject g)
            {
                if (g.destroyed) return;
                foreach (var x in Tree(g, false).ToList())
                {
                    x.destroyed = true;
                    foreach (var c in x.components) c.destroyed = true;
                }
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                roots.Remove(g);
                invokes.RemoveAll(i => i.owner.destroyed);
            }
            else if (o is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        /// <summary>Awake for the behaviours not yet awake, of the active objects in this subtree.</summary>
        internal static void Awake(GameObject g)
        {
            if (building || !g.inScene) return;
            foreach (var b in Tree(g, true).SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList())
                if (!b.awoken && Live(b))
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
        }

        internal static void ActiveChanged(GameObject g)
        {
            if (g.activeInHierarchy)
            {
                foreach (var a in Tree(g, true).SelectMany(x => x.components.OfType<Animator>())) a.start = clock;
                Awake(g);
            }
            else
                foreach (var r in routines)
                    r.done |= !r.owner.gameObject.activeInHierarchy;
        }

        static void Triggers()
        {
            var cols = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (a, b) = cols[i].id < cols[j].id ? (cols[i], cols[j]) : (cols[j], cols[i]);
                    // Unlike Unity, where a trigger pair sends messages only if one of the two
                    // objects has a Rigidbody2D, here any overlapping pair on different objects
                    // with at least one trigger does.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p)))
            {
                Message(a.gameObject, "OnTriggerExit2D", b);
                Message(b.gameObject, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in now)
            {
                string m = contacts.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Message(a.gameObject, m, b);
                Message(b.gameObject, m, a);
            }
            contacts = now;
        }

        /// <summary>Sends a message to every behaviour of an object that is not destroyed.</summary>
        static void Message(GameObject g, string message, params object[] args)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed) Send(b, message, args);
        }

        static void Hover()
        {
            // Input.mousePosition is used directly as a world point here. In Unity it is a screen
            // position in pixels, and OnMouseEnter comes from a ray cast through the camera.
            var now = new HashSet<GameObject>(Colliders().Where(c => c.OverlapPoint(Input.mousePosition)).Select(c => c.gameObject));
            foreach (var g in hovered.Where(g => !now.Contains(g))) Message(g, "OnMouseExit");
            foreach (var g in now.Where(g => !hovered.Contains(g))) Message(g, "OnMouseEnter");
            hovered = now;
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
        }

        /// <summary>Runs a coroutine to its next yield; a yielded IEnumerator runs as a nested coroutine.</summary>
        static void Advance(Routine r)
        {
            while (!r.done)
            {
                var top = r.stack.Peek();
                bool more = false;
                if (!Run(() => more = top.MoveNext()))
                {
                    r.done = true;
                    return;
                }
                if (!more)
                {
                    r.stack.Pop();
                    r.done = r.stack.Count == 0;
                }
                else if (top.Current is IEnumerator inner)
                    r.stack.Push(inner);
                else
                {
                    r.wait = top.Current;
                    r.frame = frame;
                    if (r.wait is WaitForSeconds w) r.until = clock + w.seconds;
                    return;
                }
            }
        }

        static void Routines(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
            {
                if (r.done || !Live(r.owner))
                {
                    r.done = true;
                    continue;
                }
                bool ready = r.wait is WaitForEndOfFrame ? endOfFrame : !endOfFrame && (r.wait is WaitForSeconds ? clock >= r.until - 1e-6
                    : r.wait is AsyncOperation op ? op.isDone : r.frame < frame);
                if (ready) Advance(r);
            }
            routines.RemoveAll(r => r.done);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The instance method of that name, private ones and base classes' too; looked up once a type.</summary>
        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = found;
        }

        /// <summary>Sends a message to a behaviour by name, private methods too, as Unity does.</summary>
        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var m = Method(b.GetType(), message);
            if (m != null) Run(() => m.Invoke(b, m.GetParameters().Length == 0 ? null : args));
        }

        /// <summary>An exception is written to standard error and the game goes on, as Unity logs it.</summary>
        internal static bool Run(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
                return false;
            }
        }

        /// <summary>
        /// Instantiate copies as Unity's serializer does: a new tree with new components, public and
        /// [SerializeField] fields copied, [Serializable] values, arrays and lists copied deeply, and
        /// references into the copied tree pointed into the copy.
        /// </summary>
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            if (position != null) copy.transform.position = position.Value;
            if (rotation != null) copy.transform.rotation = rotation.Value;
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            foreach (var g in Tree(copy, false)) g.inScene = true;
            roots.Add(copy);
            // Only Awake follows the copy. Unity's Instantiate also sends OnEnable to the copy's
            // active behaviours, which never happens here.
            Awake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            g.SetActive(source.activeSelf);
            map[source] = g;
            map[source.transform] = g.transform;
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children) CopyTree(child.gameObject, g.transform, map);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Copy(f.GetValue(from), map, out var value))
                        f.SetValue(to, value);
        }

        static bool Copy(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out var m) ? m : o;
                return true;
            }
            var type = value.GetType();
            if (value is Array array)
            {
                var a = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (Copy(array.GetValue(i), map, out var e)) a.SetValue(e, i);
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    if (Copy(item, map, out var e)) list.Add(e);
                copy = list;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace?.StartsWith("System") == true) return false;
            copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return true;
        }
    }
}
