/*
 * Serializable container that MapManager writes to and reads from the slot JSON through LitJson.
 * Keys follow the PlayerPrefs names, such as "Level5" for stars and "Level5isComplete" for
 * completion. MapManager fills the stars, skill points and level entries and passes the rest to
 * SkillClickEffect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//1.需要保存的内容

[Serializable]
public class SaveData
{
    //①保存星星

    public int Allstar;
    public int SkillCanUse;
    public Dictionary<string, int> SkillUse = new Dictionary<string, int>();
    public Dictionary<string, int> SkillIsComplete = new Dictionary<string, int>();

    //② 保存技能项滑动条

    public Dictionary<string, double> SkillTypeSlider = new Dictionary<string, double>();
    public Dictionary<string, SkillTypeProperty> TypeProperty = new Dictionary<string, SkillTypeProperty>();

    //③ 保存关卡是否完成

    public Dictionary<string, int> LevelIsComplete = new Dictionary<string, int>();
    public Dictionary<string, int> LevelStarNumber = new Dictionary<string, int>();
}
public class SkillTypeProperty
{
    public int Attack;
    public int Hp;
    public int Armor;
    public int Spell;
    public int Money;
    public double RateTime;
}
