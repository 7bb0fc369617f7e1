/*
 * Serializable set of a unit's stats, icon, health slider and species, edited in the Inspector and
 * read by Solider as property.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// 角色属性
/// </summary>
[System.Serializable]
public class Role
{
    public float speed = 1;
    public float HP = 100;
    public int armor;
    public int spells;
    public string enemyName = "Gobin";
    public float damage = 0;
    public float rateTime = 1;
    public Sprite icon;
    public Slider hpSilder;
    public Species type;
}
