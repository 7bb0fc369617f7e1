/*
 * Button handlers that spend money to build or upgrade the turret on the slot selected in
 * BulidManager. Each one checks GameManager.money against the cost. RealizeTurret then
 * instantiates the prefab above the slot, raises the slot level by one, marks it built and closes
 * the panel, and the cost is passed to ChangeMoney afterwards. Upgrades destroy the old turret
 * first and carry a soldier turret's rally point over. GainTurretData then points the slot at the
 * tier data for its new level. Too little money calls WarnMoney instead.
 */
using UnityEngine;

public class UICreateTurret : MonoBehaviour
{
    CreateTurret turretPlace;
    /// <summary>
    /// Rally point handed to the next soldier turret that RealizeTurret creates. It is set from the
    /// slot's itemposition child on build, or from the old turret on upgrade, and otherwise keeps
    /// its last value.
    /// </summary>
    Vector3 itemPosition;
    GameManager gameManager;
    public AudioClip CreateTurret_S;
    void Start()
    {
        gameManager = GameManager.instance;
    }
    public void CreateJian()//创建箭塔
    {
        // The cost checked is tier 0's, the same value later passed to ChangeMoney through the
        // slot's new data.
        if (gameManager.money >= BulidManager.instance.jianTurrets[0].GetComponent<Turret>().property.nowCost)
        {
            turretPlace = BulidManager.instance.turrePlace;//地格
            // Slot data is set before RealizeTurret. After a first build it stays as tier 0's
            // data, whose UpgradeCosts the upgrade panel reads next.
            turretPlace.nowData = BulidManager.instance.jianTurrets[0].GetComponent<Turret>().property;
            // Turrets are placed 0.36 units above the slot centre.
            RealizeTurret(turretPlace.nowData.turretPrafab, turretPlace.transform.position + new Vector3(0, 0.36f, 0), BulidManager.instance.BuildTurret);
            gameManager.ChangeMoney(turretPlace.nowData.nowCost);
        }
        else
        {
            gameManager.WarnMoney();//金币不够
        }
    }
    public void CreatePao()//创建炮塔
    {
        if (gameManager.money >= BulidManager.instance.paoTurrets[0].GetComponent<Turret>().property.nowCost)
        {
            turretPlace = BulidManager.instance.turrePlace;
            turretPlace.nowData = BulidManager.instance.paoTurrets[0].GetComponent<Turret>().property;
            RealizeTurret(turretPlace.nowData.turretPrafab, turretPlace.transform.position + new Vector3(0, 0.36f, 0), BulidManager.instance.BuildTurret);
            gameManager.ChangeMoney(turretPlace.nowData.nowCost);
        }
        else
        {
            gameManager.WarnMoney();
        }
    }
    public void CreateMagic()//创建魔法塔
    {
        if (gameManager.money >= BulidManager.instance.magicTurrets[0].GetComponent<Turret>().property.nowCost)
        {
            turretPlace = BulidManager.instance.turrePlace;
            turretPlace.nowData = BulidManager.instance.magicTurrets[0].GetComponent<Turret>().property;

            RealizeTurret(turretPlace.nowData.turretPrafab, turretPlace.transform.position + new Vector3(0, 0.36f, 0), BulidManager.instance.BuildTurret);
            gameManager.ChangeMoney(turretPlace.nowData.nowCost);
        }
        else
        {
            gameManager.WarnMoney();
        }
    }
    public void CreateBin()//创建召唤塔
    {
        if (gameManager.money >= BulidManager.instance.binTurrets[0].GetComponent<Turret>().property.nowCost)
        {
            turretPlace = BulidManager.instance.turrePlace;
            turretPlace.nowData = BulidManager.instance.binTurrets[0].GetComponent<Turret>().property;
            // Soldier turrets take their rally point from the slot's child named itemposition.
            itemPosition = turretPlace.transform.Find("itemposition").position;
            RealizeTurret(turretPlace.nowData.turretPrafab, turretPlace.transform.position + new Vector3(0, 0.36f, 0), BulidManager.instance.BuildTurret);
            gameManager.ChangeMoney(turretPlace.nowData.nowCost);
        }
        else
        {
            gameManager.WarnMoney();
        }
    }

    public void UpgradeTurret()//升级地格
    {
        turretPlace = BulidManager.instance.turrePlace;
        // nowLevel is read before RealizeTurret raises the level, so it becomes the new level's
        // index in the tier arrays. Example: level 1 becomes level 2 and loads tiers[1].
        if (gameManager.money >= turretPlace.nowData.UpgradeCosts[0])
        {
            int nowLevel = turretPlace.TurretLevel;
            TurretType type = turretPlace.nowData.type;
            // A soldier turret's pooled soldiers are returned and its rally point saved before the
            // object is destroyed.
            if (turretPlace.nowData.type == TurretType.BinTurret)
            {
                itemPosition = turretPlace.Turret.GetComponent<Turret>().itemPosition;//保存集合点
                turretPlace.Turret.GetComponent<Turret>().DestroySolder();
            }
            Destroy(turretPlace.Turret);//销毁炮塔
            RealizeTurret(turretPlace.nowData.UpgradePrafabs[0], turretPlace.transform.position + new Vector3(0, 0.36f, 0), BulidManager.instance.UpgradeTurret);
            gameManager.ChangeMoney(turretPlace.nowData.UpgradeCosts[0]);
            GainTurretData(turretPlace, nowLevel, type);

        }
        else
        {
            gameManager.WarnMoney();
        }
    }
    public void Level3OneTurret()//创建或升级3级地格1
    {
        turretPlace = BulidManager.instance.turrePlace;
        if (gameManager.money >= turretPlace.nowData.UpgradeCosts[0])
        {
            int nowLevel = turretPlace.TurretLevel;
            TurretType type = turretPlace.nowData.type;
            if (turretPlace.nowData.type == TurretType.BinTurret)
            {
                itemPosition = turretPlace.Turret.GetComponent<Turret>().itemPosition;//保存集合点
                turretPlace.Turret.GetComponent<Turret>().DestroySolder();
            }
            Destroy(turretPlace.Turret);//销毁炮塔
            // Choice 1 uses UpgradePrafabs[0] and loads tier index 3, with the slot becoming level
            // 4.
            RealizeTurret(turretPlace.nowData.UpgradePrafabs[0], turretPlace.transform.position + new Vector3(0, 0.36f, 0), BulidManager.instance.Level3Turret);
            gameManager.ChangeMoney(turretPlace.nowData.UpgradeCosts[0]);
            GainTurretData(turretPlace, nowLevel, type);
        }
        else
        {
            gameManager.WarnMoney();
        }
    }
    public void Level4TwoUpgradeTurret()//创建或升级3级地格2
    {
        turretPlace = BulidManager.instance.turrePlace;
        if (gameManager.money >= turretPlace.nowData.UpgradeCosts[1])
        {
            int nowLevel = turretPlace.TurretLevel;
            TurretType type = turretPlace.nowData.type;
            if (turretPlace.nowData.type == TurretType.BinTurret)
            {
                itemPosition = turretPlace.Turret.GetComponent<Turret>().itemPosition;//保存集合点
                turretPlace.Turret.GetComponent<Turret>().DestroySolder();
            }
            Destroy(turretPlace.Turret);//销毁炮塔
            RealizeTurret(turretPlace.nowData.UpgradePrafabs[1], turretPlace.transform.position + new Vector3(0, 0.36f, 0), BulidManager.instance.Level3Turret);
            // Choice 2 skips one index. From level 3, nowLevel becomes 4, so the data comes from
            // tiers[4] while the slot level also becomes 4.
            ++nowLevel;
            gameManager.ChangeMoney(turretPlace.nowData.UpgradeCosts[1]);
            GainTurretData(turretPlace, nowLevel, type);
        }
        else
        {
            gameManager.WarnMoney();
        }
    }
    void RealizeTurret(GameObject Prafab, Vector3 pos, GameObject thisUI)//实现地格，以及面板的关闭
    {
        gameManager.SoundPlay(CreateTurret_S);
        GameObject instiateTurret = Instantiate(Prafab, pos, Quaternion.identity);
        turretPlace.Turret = instiateTurret;
        // Only soldier turrets receive the saved rally point. It is set right after Instantiate,
        // before their Start spawns soldiers.
        if(instiateTurret.GetComponent<Turret>().property.type==TurretType.BinTurret)
        {
            instiateTurret.GetComponent<Turret>().itemPosition = itemPosition;
        }
        // The level rises by exactly one per build or upgrade, whichever choice was taken.
        turretPlace.TurretLevel += 1;//更改地格的等级
        if (turretPlace.isNull == true)//如果是第一次造前产生土地
        {
            turretPlace.isNull = false;
        }
        // Closes the given panel along with the info views.
        BulidManager.instance.HideUI(thisUI);
    }
    void GainTurretData(CreateTurret turretPlace, int Level, TurretType type)//获得塔的数据
    {
        // The type was captured before the old turret was destroyed. An unlisted type leaves
        // nowData unchanged.
        switch (type)
        {
            case TurretType.JianTurret:
                turretPlace.nowData = BulidManager.instance.jianTurrets[Level].GetComponent<Turret>().property;break;
            case TurretType.BinTurret:
                turretPlace.nowData = BulidManager.instance.binTurrets[Level].GetComponent<Turret>().property;break;
            case TurretType.MagicTurret:
                turretPlace.nowData = BulidManager.instance.magicTurrets[Level].GetComponent<Turret>().property;break;
            case TurretType.PaoTurret:
                turretPlace.nowData = BulidManager.instance.paoTurrets[Level].GetComponent<Turret>().property;break;
        }
    }

}
