using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh, as the example does, in a new data folder, and plays it
/// through the example's commands; no exception may be printed on the way.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter errors = new StringWriter();

    protected Play()
    {
        Console.SetError(errors);
        Gobel.isFirst = true;
        Gobel.index = 1;
        Gobel.isLoading = "";
        Game.Start(data);
    }

    public void Dispose()
    {
        Directory.Delete(data, true);
        Assert.Equal("", errors.ToString());
    }

    protected string Do(params string[] commands) => string.Concat(commands.Select(Game.Command));
    protected static bool Active(string name) => GameObject.Find(name) != null;
    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static string Text(string name) => Get<Text>(name).text;
    protected static GameManager Level => GameManager.instance;
    protected static GameObject[] All(string name) => Host.Objects().Where(g => g.name == name).ToArray();

    protected void ToMap(int slot = 1) => Do("press StartManager StartManager.ClickStart", "press StartManager StartManager.GamePlay " + slot, "wait 2.5");

    protected void ToLevel(int n)
    {
        if (n == 2) SaveFile(1, 3, 3);
        ToMap();
        Do(n == 1 ? "click 2 2" : "click 9 4", "press MapManager MapManager.LoadLevel", "wait 2.5");
    }

    protected void Build(int spot, string type) => Do("click " + SpotAt(spot), "press UICreateTurret UICreateTurret.Create" + type);

    protected static string SpotAt(int spot)
    {
        var p = GameObject.Find("Spot" + spot).transform.position;
        return FormattableString.Invariant($"{p.x} {p.y}");
    }

    /// <summary>Runs frames until the condition holds, at most that many seconds of game time.</summary>
    protected void Until(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds / Host.Step && !condition(); i++) Host.Frame();
        Assert.True(condition());
    }

    /// <summary>A slot's save file, as MapManager writes it: the stars, and level 1's stars and state.</summary>
    protected void SaveFile(int slot, int stars, int level1Stars = 0, int level1State = 2)
    {
        var save = new SaveData { Allstar = stars, SkillCanUse = stars };
        for (int i = 1; i <= 23; i++)
        {
            save.LevelIsComplete["Level" + i + "isComplete"] = i == 1 && level1Stars > 0 ? level1State : 0;
            save.LevelStarNumber["Level" + i] = i == 1 ? level1Stars : 0;
        }
        foreach (Skilldetail.SkillType t in Enum.GetValues(typeof(Skilldetail.SkillType)))
        {
            save.TypeProperty[t + "TreeProperty"] = new SkillTypeProperty();
            save.SkillTypeSlider[t + "Slider"] = 0;
            for (int i = 0; i < 5; i++)
            {
                save.SkillUse[t + " " + (i + 1)] = 0;
                save.SkillIsComplete[t.ToString() + i] = 0;
            }
        }
        File.WriteAllText(data + "/StreamingAssets/data" + slot + ".json", JsonMapper.ToJson(save));
    }

    /// <summary>A slot's save file as MapManager last wrote it.</summary>
    protected SaveData Saved(int slot) => JsonMapper.ToObject<SaveData>(File.ReadAllText(data + "/StreamingAssets/data" + slot + ".json"));
}
