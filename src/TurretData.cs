using UnityEngine;
/// <summary>
/// Per-level tower data, serialised on each tower prefab's Turret component.
/// </summary>
[System.Serializable]
public class TurretData
{
    //建筑Pfb
    public GameObject turretPrafab;
    //造价
    public int nowCost;
    //升级选项Pfb和花费
    public GameObject[] UpgradePrafabs;
    /// <summary>
    /// Parallel to UpgradePrafabs and chooseIcon: index 0 is the first or only upgrade, index 1 the
    /// second branch.
    /// </summary>
    public int[] UpgradeCosts;
    //类型
    public TurretType type;//炮台 or 召唤塔 or 魔法塔
    public  bool isSkill;
    //攻击间隔
    public float Ratetime;
    //子弹Pfb
    public GameObject bulletPrafabs;
    public Bullet_Type bulletType;
    //伤害值
    public float damage;
    public Sprite[] chooseIcon;//3级选择的建筑图标
    public Sprite[] skillsIcon; //3/4级技能图标
    public string name;
    public Sprite icon;

}
