/*
 * Serializable settings for one skill: name, text, star cost, stat bonuses, interval and cost
 * cuts, and a grouping type.
 */
using UnityEngine;
[System.Serializable]
public class Skilldetail  {
    public enum SkillType { Jian,Bin,Magic,Pao,StoneDown,Summon};
    public  string skillName;
    public string description;
    public  int needStar;
    public  int attackImport;
    public  int hpImport;
    public  int armorImport;
    public  int spellsImport;
    public  float rateTime;
    public int subMoney;
    public SkillType skillType;

}
