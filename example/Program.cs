// The host's part that Unity's player does: registers the scenes and prefabs with the stand-in
// for the Unity engine, loads "StartMenu" and runs frames while the player types commands:
//   press <object> <Component>.<Method> [argument]   a UI button press
//   click <x> <y>                                    a click in the world at that point
//   wait <seconds>                                   frames of 0.02 s for that long
//   show                                             the texts, bars, images, sprites and sounds
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    static void Main()
    {
        Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tower-defence"));
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            string output = Command(line);
            if (output != "") Console.WriteLine(output.TrimEnd());
        }
    }

    /// <summary>Starts the game with its data folder (Application.dataPath) at dataPath.</summary>
    public static void Start(string dataPath)
    {
        Host.Reset(dataPath);
        Scenes.Register();
        SceneManager.LoadScene("StartMenu");
        Host.Frame();
    }

    /// <summary>Carries out one command line and returns what it prints.</summary>
    public static string Command(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w.FirstOrDefault())
            {
                case null: return "";
                case "press": return Press(w);
                case "click": Host.Click(new Vector2(Number(w[1]), Number(w[2]))); return "";
                case "wait":
                    for (int i = (int)Math.Round(Number(w[1]) / Host.Step); i > 0 && !Host.quit; i--) Host.Frame();
                    return "";
                case "show": return Show();
                default: return "unknown command: " + w[0];
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            return "usage: press <object> <Component>.<Method> [argument] | click <x> <y> | wait <seconds> | show";
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Calls a public method of a component of the active object of that name, in a frame with the pointer over the UI.</summary>
    static string Press(string[] w)
    {
        var target = GameObject.Find(w[1]);
        if (target == null) return "no active object named " + w[1];
        var name = w[2].Split('.');
        var component = target.GetComponent(name[0]);
        if (component == null) return w[1] + " has no component " + name[0];
        var method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == name.Last() && m.GetParameters().Length == (w.Length > 3 ? 1 : 0))
            ?? component.GetType().GetMethods().FirstOrDefault(m => m.Name == name.Last() && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(PointerEventData) }));
        if (method == null) return name[0] + " has no method " + w[2] + (w.Length > 3 ? " taking one argument" : " taking no argument");
        var args = method.GetParameters().Select(p => p.ParameterType).ToArray();
        object arg = args.Length == 0 ? null
            : args[0] == typeof(int) ? int.Parse(w[3], CultureInfo.InvariantCulture)
            : args[0] == typeof(float) ? Number(w[3])
            : args[0] == typeof(GameObject) ? GameObject.Find(w[3])
            : args[0] == typeof(PointerEventData) ? new PointerEventData(EventSystem.current) : (object)null;
        if (args.Length > 0 && arg == null) return "no active object named " + w[3];
        Host.Frame(() => method.Invoke(component, args.Length == 0 ? null : new[] { arg }));
        return "";
    }

    /// <summary>A line for each active object with a text, bar, image, sprite or sound.</summary>
    static string Show()
    {
        var text = new StringBuilder();
        foreach (var g in Host.Objects())
        {
            var parts = new System.Collections.Generic.List<string>();
            if (g.GetComponent<Text>() is Text t) parts.Add("text \"" + t.text + "\"");
            if (g.GetComponent<Slider>() is Slider s) parts.Add(FormattableString.Invariant($"value {s.value:0.##}"));
            if (g.GetComponent<Image>() is Image i) parts.Add("image " + i.sprite?.name + " " + i.color);
            if (g.GetComponent<SpriteRenderer>() is SpriteRenderer r) parts.Add("sprite " + r.sprite?.name + " " + r.color + " at " + g.transform.position);
            if (g.GetComponent<AudioSource>() is AudioSource a) parts.Add((a.isPlaying ? "playing " + a.clip?.name : "silent") + FormattableString.Invariant($" volume {a.volume:0.##}"));
            if (parts.Count == 0) continue;
            string path = g.name;
            for (var p = g.transform.parent; p != null; p = p.parent) path = p.name + "/" + path;
            text.AppendLine(path + ": " + string.Join(", ", parts));
        }
        return text.ToString();
    }
}
