/*
 * Applies and reverts skill-tree stat bonuses on turrets, soldier prefabs and falling stones, and
 * moves the per-manager bonus totals between PlayerPrefs and a SaveData object. SkillManager
 * clicks reach the public stat helpers through the static instance. ResetEffect undoes every
 * listed manager and refunds stars. SkillSaveData copies the totals out and strips the bonuses,
 * while SkillLoadData writes the totals back and re-applies them, so the two mirror each other.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillClickEffect : MonoBehaviour
{
    /// <summary>
    /// Managers handled by reset, save and load; each one's GameObject name prefixes its
    /// PlayerPrefs keys, as in name + "Attack".
    /// </summary>
    public List<SkillManager> propert = new List<SkillManager>();
    /// <summary>
    /// Set in Awake; SkillManager calls the stat helpers through it, so it must exist before any
    /// skill click.
    /// </summary>
    public static SkillClickEffect instance;

    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// A negative k, as ResetP passes, removes an earlier bonus.
    /// </summary>
    public void IncreateAttack(int k, Turret turret)
    {
        turret.property.damage += k;
    }
    public void IncreateAttack(int k, Solider solider)
    {
        solider.property.damage += k;
    }
    public void IncreateAttack(int k,DownStone downStone)
    {
        downStone.damage += k;
    }
    /// <summary>
    /// Stored RateTime totals are built by subtraction, so passing one here unchanged raises the
    /// interval back.
    /// </summary>
    public void SubRateTime(float k,Turret turret)
    {
        turret.property.Ratetime-= k;
    }
    /// <summary>
    /// Lowers the build cost and each upgrade cost by k, e.g. nowCost 100 with upgrades {150, 200}
    /// and k 10 gives 90 and {140, 190}; k -10 restores them.
    /// </summary>
    public void SubMoney(int k,Turret turret)
    {
        turret.property.nowCost -= k;
        if (turret.property.UpgradeCosts.Length!=0)
        {
            for (int i = 0; i < turret.property.UpgradeCosts.Length; i++)
            {
                turret.property.UpgradeCosts[i] -= k;
            }
        }
    }
    public void IncreateHp(int k,Solider solider)
    {
        solider.property.HP += k;
    }
    /// <summary>
    /// Capped at 3 after the addition, with no lower bound.
    /// </summary>
    public void IncreateArmor(int k,Solider solider)
    {
        solider.property.armor += k;
        if (solider.property.armor>3)
        {
            solider.property.armor = 3;
        }
    }
    public void IncreateSpell(int k,Solider solider)
    {
        solider.property.spells += k;
        if (solider.property.spells>3)
        {
            solider.property.spells = 3;
        }
    }
    /// <summary>
    /// ResetP must run before ResetZero because it reads the totals that ResetZero erases.
    /// Afterwards the spendable stars in SkillCanUse return to the full nowStar and are shown on
    /// the skill-tree label.
    /// </summary>
    public void ResetEffect()
    {
        foreach(var skillmanager in propert)
        {
            ResetUseEffect(skillmanager);
            ResetP(skillmanager);
            ResetZero(skillmanager);

        }
        MapManager.instance.skillTreeStarNumber.text = MapManager.instance.nowStar.ToString();
        PlayerPrefs.SetInt("SkillCanUse", MapManager.instance.nowStar);
        Gobel.SoundPlay(MapManager.instance.Sound, MapManager.instance.ButtonClick);

    }
    /// <summary>
    /// Clears the completion flag, keyed by type + position (e.g. "Bin2" for the third Bin skill),
    /// and the first-use flag keyed by skill name, and restarts the click counter.
    /// </summary>
    private void ResetUseEffect(SkillManager temp)
    {
        int i = 0;
        foreach(var skill in temp.Skills)
        {
            Skill s_skill = skill.GetComponent<Skill>();
            PlayerPrefs.SetInt(s_skill.detail.skillType.ToString() + i.ToString(), 0);
            s_skill.nowWillChange = 0;
            PlayerPrefs.SetInt(s_skill.detail.skillName,0);
            i++;
        }
    }
    /// <summary>
    /// Takes the stored totals off turret-tagged effect objects; BinTurret stats live on the
    /// Solider of solderPrafabs, other turrets lose attack directly. Money and RateTime totals are
    /// negative sums, so they are passed unchanged to raise cost and interval back.
    /// </summary>
    private void ResetP(SkillManager temp)
    {
        foreach(var effectobject in temp.effectGameObjects)
        {
            if (effectobject.tag == "Turret")
            {
                var turret = effectobject.GetComponent<Turret>();
                if (turret.property.type==TurretType.BinTurret)
                {
                    var solider = turret.solderPrafabs.GetComponent<Solider>();
                    IncreateAttack(-PlayerPrefs.GetInt(temp.gameObject.name + "Attack", 0), solider);
                    IncreateHp(-PlayerPrefs.GetInt(temp.gameObject.name + "HP", 0), solider);
                    IncreateArmor(-PlayerPrefs.GetInt(temp.gameObject.name + "Armor", 0), solider);
                    IncreateSpell(-PlayerPrefs.GetInt(temp.gameObject.name + "Spell", 0), solider);

                }
                else{
                    IncreateAttack(-PlayerPrefs.GetInt(temp.gameObject.name + "Attack", 0), turret);
                }
                SubMoney(PlayerPrefs.GetInt(temp.gameObject.name + "Money", 0), turret);
                SubRateTime(PlayerPrefs.GetFloat(temp.gameObject.name + "RateTime", 0), turret);
            }
        }
    }
    /// <summary>
    /// Mirror of ResetP: re-applies the totals, negating Money and RateTime, e.g. a Money total of
    /// -20 becomes SubMoney(20).
    /// </summary>
    private void IncreateP(SkillManager temp)
    {
        foreach(var effectobject in temp.effectGameObjects)
        {
            if (effectobject.tag == "Turret")
            {
                var turret = effectobject.GetComponent<Turret>();
                if (turret.property.type==TurretType.BinTurret)
                {
                    var solider = turret.solderPrafabs.GetComponent<Solider>();
                    IncreateAttack(PlayerPrefs.GetInt(temp.gameObject.name + "Attack", 0), solider);
                    IncreateHp(PlayerPrefs.GetInt(temp.gameObject.name + "HP", 0), solider);
                    IncreateArmor(PlayerPrefs.GetInt(temp.gameObject.name + "Armor", 0), solider);
                    IncreateSpell(PlayerPrefs.GetInt(temp.gameObject.name + "Spell", 0), solider);
                }
                else
                {
                    IncreateAttack(PlayerPrefs.GetInt(temp.gameObject.name + "Attack", 0), turret);
                }
                SubMoney(-PlayerPrefs.GetInt(temp.gameObject.name + "Money", 0), turret);
                SubRateTime(-PlayerPrefs.GetFloat(temp.gameObject.name + "RateTime", 0), turret);
            }
        }
    }
    /// <summary>
    /// The slider key comes from the first skill's type, so Skills must hold at least one skill.
    /// </summary>
    private void ResetZero(SkillManager temp)
    {
        PlayerPrefs.SetFloat(temp.Skills[0].GetComponent<Skill>().detail.skillType.ToString() + "Slider", 0);
        temp.slider.value = 0;
        PlayerPrefs.SetInt(temp.gameObject.name+"Attack",0 );
        PlayerPrefs.SetInt(temp.gameObject.name+"HP", 0);
        PlayerPrefs.SetInt(temp.gameObject.name+"Armor", 0);
        PlayerPrefs.SetInt(temp.gameObject.name+"Spell", 0);
        PlayerPrefs.SetInt(temp.gameObject.name+"Money", 0);
        PlayerPrefs.SetFloat(temp.gameObject.name+"RateTime", 0);

    }
    /// <summary>
    /// Totals go under name + "Property", while the flags and slider keep their PlayerPrefs keys.
    /// ResetP then strips the bonuses from the objects.
    /// </summary>
    public void SkillSaveData(SaveData saveData)
    {
        foreach(var temp in propert)
        {
            SkillTypeProperty s = new SkillTypeProperty();
            s.Attack = PlayerPrefs.GetInt(temp.gameObject.name + "Attack", 0);
            s.Hp = PlayerPrefs.GetInt(temp.gameObject.name + "HP", 0);
            s.Money = PlayerPrefs.GetInt(temp.gameObject.name + "Money", 0);
            s.RateTime = PlayerPrefs.GetFloat(temp.gameObject.name + "RateTime", 0);
            s.Armor = PlayerPrefs.GetInt(temp.gameObject.name + "Armor", 0);
            s.Spell = PlayerPrefs.GetInt(temp.gameObject.name + "Spell", 0);
            saveData.TypeProperty.Add(temp.gameObject.name + "Property", s);
            int i = 0;
            foreach (var skill in temp.Skills)
            {
                var s_skill = skill.GetComponent<Skill>();
                saveData.SkillUse.Add(s_skill.detail.skillName, PlayerPrefs.GetInt(s_skill.detail.skillName,0));
                saveData.SkillIsComplete.Add(s_skill.detail.skillType.ToString() + i.ToString(), PlayerPrefs.GetInt(s_skill.detail.skillType.ToString() + i.ToString(), 0));
                i++;
            }
            saveData.SkillTypeSlider.Add(temp.Skills[0].GetComponent<Skill>().detail.skillType.ToString() + "Slider", PlayerPrefs.GetFloat(temp.Skills[0].GetComponent<Skill>().detail.skillType.ToString() + "Slider", 0));
           ResetP(temp);
        }
    }
    /// <summary>
    /// PlayerPrefs are written first because IncreateP reads them to re-apply the bonuses.
    /// </summary>
    public void SkillLoadData(SaveData saveData)
    {
        foreach(var temp in propert)
        {
            SkillTypeProperty s =saveData.TypeProperty[temp.gameObject.name + "Property"];
            PlayerPrefs.SetInt(temp.gameObject.name + "Attack", s.Attack);
            PlayerPrefs.SetInt(temp.gameObject.name + "HP", s.Hp);
            PlayerPrefs.SetInt(temp.gameObject.name +"Money",s.Money);
            PlayerPrefs.SetFloat(temp.gameObject.name + "RateTime", (float)s.RateTime);
            PlayerPrefs.SetInt(temp.gameObject.name + "Armor", s.Armor);
            PlayerPrefs.SetInt(temp.gameObject.name + "Spell", s.Spell);
            int i = 0;
            foreach (var skill in temp.Skills)
            {
                var s_skill = skill.GetComponent<Skill>();
                PlayerPrefs.SetInt(s_skill.detail.skillName,saveData.SkillUse[s_skill.detail.skillName]);
                PlayerPrefs.SetInt(s_skill.detail.skillType.ToString()+i.ToString(),saveData.SkillIsComplete[s_skill.detail.skillType.ToString() + i.ToString()]);
                i++;
            }
            PlayerPrefs.SetFloat(temp.Skills[0].GetComponent<Skill>().detail.skillType.ToString()+"Slider",(float)saveData.SkillTypeSlider[temp.Skills[0].GetComponent<Skill>().detail.skillType.ToString() + "Slider"]);
            IncreateP(temp);
        }
    }
    /// <summary>
    /// Clears the stored totals, flags and sliders without changing any object's stats or the
    /// SkillCanUse count.
    /// </summary>
    public void ZeroLoadData()
    {
        foreach(var temp in propert)
        {
            PlayerPrefs.SetInt(temp.gameObject.name +"Attack",0);
            PlayerPrefs.SetInt(temp.gameObject.name + "HP",0);
            PlayerPrefs.SetInt(temp.gameObject.name + "Money", 0);
            PlayerPrefs.SetFloat(temp.gameObject.name + "RateTime", 0);
            PlayerPrefs.SetInt(temp.gameObject.name + "Armor", 0);
            PlayerPrefs.SetInt(temp.gameObject.name + "Spell", 0);
            int i = 0;
            foreach(var skill in temp.Skills)
            {
                var s_skill = skill.GetComponent<Skill>();
                PlayerPrefs.SetInt(s_skill.detail.skillName, 0);
                PlayerPrefs.SetInt(s_skill.detail.skillType.ToString() + i.ToString(), 0);
                i++;
            }
            PlayerPrefs.SetFloat(temp.Skills[0].GetComponent<Skill>().detail.skillType.ToString() + "Slider",0);
        }
    }
}
