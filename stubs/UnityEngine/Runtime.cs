// Stand-in for the Unity engine (not Unity itself): time, input, camera, storage, scenes,
// resources, animation, sound and UI, with only the members that the game's scripts and the
// example host call. There is no renderer and no sound device: these keep the state they are given.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The host's fixed step of game time times timeScale, so a time scale of 0 freezes the game.</summary>
        public static float deltaTime => Host.Step * timeScale;
        public static float timeScale { get; set; } = 1;
    }

    public static class Input
    {
        /// <summary>Set by the host; screen and world points are one to one.</summary>
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && Host.click;
    }

    public class Camera : Component
    {
        public static Camera main
        {
            get
            {
                foreach (var g in Host.Objects())
                    if (g.tag == "MainCamera" && g.GetComponent<Camera>() is Camera c) return c;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Application
    {
        public static string dataPath { get; internal set; }
        public static void Quit() => Host.quit = true;
    }

    /// <summary>Kept in one file under Application.dataPath, across scene loads and runs.</summary>
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                string path = Application.dataPath + "/PlayerPrefs.txt";
                if (path != file)
                {
                    file = path;
                    values = new Dictionary<string, object>();
                    if (File.Exists(path))
                        foreach (var line in File.ReadAllLines(path))
                        {
                            var p = line.Split('\t', 3);
                            values[p[1]] = p[0] == "i" ? int.Parse(p[2]) : p[0] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : p[2];
                        }
                }
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        static void Set(string key, object value)
        {
            Values[key] = value;
            var lines = new List<string>();
            foreach (var p in values)
                lines.Add((p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + p.Key + "\t" + (p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : p.Value));
            File.WriteAllLines(file, lines);
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
    }

    public static class Resources
    {
        /// <summary>The prefab that the host registered under that name.</summary>
        public static Object Load(string path) => Host.resources.TryGetValue(path, out var o) ? o : null;
    }

    public class AsyncOperation
    {
        internal readonly string scene;
        internal AsyncOperation(string scene) { this.scene = scene; }
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        /// <summary>Stays at 0.9 while activation is held back.</summary>
        public float progress => isDone ? 1 : 0.9f;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    /// <summary>No sound device: Play records the clip as playing.</summary>
    public class AudioSource : Component
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1;
        [field: SerializeField] public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    /// <summary>
    /// Keeps its parameters and its current state; a trigger or Play starts a state of that name,
    /// and a state's clip lasts one second of game time.
    /// </summary>
    public class Animator : Component
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        internal double start = Host.clock;

        public void SetTrigger(string name) => Play(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;

        public void Play(string stateName)
        {
            state = stateName;
            start = Host.clock;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state, (float)(Host.clock - start));
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) => state == name || state.EndsWith("." + name);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The whole scene is replaced at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Host.sceneToLoad = sceneName;

        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.asyncLoad = new AsyncOperation(sceneName);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        [field: SerializeField] public string text { get; set; } = "";
    }

    public class Image : Component
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    /// <summary>The value stays within minValue and maxValue.</summary>
    public class Slider : Component
    {
        [SerializeField] float current;
        [field: SerializeField] public float minValue { get; set; }
        [field: SerializeField] public float maxValue { get; set; } = 1;

        public float value
        {
            get => current;
            set => current = System.Math.Clamp(value, minValue, maxValue);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        /// <summary>True in the frame of a UI button press, false for a click in the world.</summary>
        public bool IsPointerOverGameObject() => Host.overUI;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
