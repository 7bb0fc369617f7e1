/*
 * Drives one skill-tree branch: each public method handles a click on the skill at an index. It
 * checks that the skill is unlocked and not complete, adds its bonus to a PlayerPrefs total and
 * applies the same bonus to every effect object through SkillClickEffect. IsUseSkill then counts
 * the click toward completion. On a skill's first click it marks the skill used, advances the
 * slider by 0.2 and debits stars. Skills unlock in order.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillManager : MonoBehaviour
{
    /// <summary>
    /// Unlock order; the first skill's type names the slider key.
    /// </summary>
    public GameObject[] Skills;
    /// <summary>
    /// Receivers of this branch's bonuses; turret-tagged ones pass soldier stats to their
    /// solderPrafabs Solider.
    /// </summary>
    public GameObject [] effectGameObjects;
    public Slider slider ;

    private void Start()
    {
        // Restores the branch progress saved under type + "Slider".
        slider.value = PlayerPrefs.GetFloat(Skills[0].GetComponent<Skill>().detail.skillType.ToString() + "Slider", 0);
    }
    /// <summary>
    /// BinTurrets pass the bonus to their soldier prefab; other turrets and objects tagged Soldier
    /// or DownStone take it directly, and any other tag is skipped.
    /// </summary>
    public void IncreaseAttack(int index)
    {
        if (!IfUpgradeSkill(index))
        {
            return;
        }
        if (IfComplete(index))
        {
            return;
        }
        Skill skill = Skills[index].GetComponent<Skill>();
        int attack = PlayerPrefs.GetInt(gameObject.name + "Attack", 0);
        attack += skill.detail.attackImport;
        PlayerPrefs.SetInt(gameObject.name + "Attack", attack);
        foreach (var temp in effectGameObjects)
        {
            if (temp.tag == "Turret")
            {
                var turret = temp.GetComponent<Turret>();
                if (turret.property.type == TurretType.BinTurret)
                {
                    SkillClickEffect.instance.IncreateAttack(skill.detail.attackImport, turret.solderPrafabs.GetComponent<Solider>());
                    
                }
                else
                {
                    SkillClickEffect.instance.IncreateAttack(skill.detail.attackImport, turret);
                }
            }
            else if (temp.tag == "Soldier")
            {
                var solider = temp.GetComponent<Solider>();
                SkillClickEffect.instance.IncreateAttack(skill.detail.attackImport, solider);
            }
            else if (temp.tag == "DownStone")
            {
                SkillClickEffect.instance.IncreateAttack(skill.detail.attackImport, temp.GetComponent<DownStone>());
            }
        }
        IsUseSkill(index);
    }

    /// <summary>
    /// The stored total is a running negative sum, e.g. two clicks of subMoney 10 give -20; every
    /// effect object is treated as a turret.
    /// </summary>
    public void Submoney(int index)
    {
        if (!IfUpgradeSkill(index))
        {
            return;
        }
        if (IfComplete(index))
        {
            return;
        }
        Skill skill = Skills[index].GetComponent<Skill>();
        int money = PlayerPrefs.GetInt(gameObject.name + "Money", 0);
        money -= skill.detail.subMoney;
        PlayerPrefs.SetInt(gameObject.name + "Money", money);
        foreach (var temp in effectGameObjects)
        {
            var turret = temp.GetComponent<Turret>();
            SkillClickEffect.instance.SubMoney(skill.detail.subMoney, turret);
        }
        IsUseSkill(index);
    }

    /// <summary>
    /// Same pattern as Submoney; the RateTime total grows more negative with each click.
    /// </summary>
    public void SubRateTime(int index)
    {
        if (!IfUpgradeSkill(index))
        {
            return;
        }
        if (IfComplete(index))
        {
            return;
        }
        Skill skill = Skills[index].GetComponent<Skill>();
        float ratetime = PlayerPrefs.GetFloat(gameObject.name + "RateTime", 0);
        ratetime -= skill.detail.rateTime;
        PlayerPrefs.SetFloat(gameObject.name + "RateTime", ratetime);
        foreach (var temp in effectGameObjects)
        {
            var turret = temp.GetComponent<Turret>();
            SkillClickEffect.instance.SubRateTime(skill.detail.rateTime, turret);
        }
        IsUseSkill(index);
    }

    /// <summary>
    /// Non-turret effect objects must carry a Solider. The stored Armor keeps the raw sum even when
    /// the stat is capped at 3.
    /// </summary>
    public void IncreateArmor(int index)
    {
        if (!IfUpgradeSkill(index))
        {
            return;
        }
        if (IfComplete(index))
        {
            return;
        }
        Skill skill = Skills[index].GetComponent<Skill>();
        int armor = PlayerPrefs.GetInt(gameObject.name + "Armor", 0);
        armor += skill.detail.armorImport;
        PlayerPrefs.SetInt(gameObject.name + "Armor", armor);
        foreach (var temp in effectGameObjects)
        {
            Solider solider;
            if (temp.tag=="Turret")
            {
                solider = temp.GetComponent<Turret>().solderPrafabs.GetComponent<Solider>();
            }
            else 
            {
                solider= temp.GetComponent<Solider>();
            }
            SkillClickEffect.instance.IncreateArmor(skill.detail.armorImport, solider);
        }
        IsUseSkill(index);
    }
    public void IncreateSpell(int index)
    {
        if (!IfUpgradeSkill(index))
        {
            return;
        }
        if (IfComplete(index))
        {
            return;
        }
        Skill skill = Skills[index].GetComponent<Skill>();
        int spell = PlayerPrefs.GetInt(gameObject.name + "Spell", 0);
        spell += skill.detail.spellsImport;
        PlayerPrefs.SetInt(gameObject.name + "Spell", spell);
        foreach (var temp in effectGameObjects)
        {
            Solider solider;
            if (temp.tag == "Turret")
            {
                solider = temp.GetComponent<Turret>().solderPrafabs.GetComponent<Solider>();
            }
            else
            {
                solider = temp.GetComponent<Solider>();
            }
            SkillClickEffect.instance.IncreateSpell(skill.detail.spellsImport, solider);
        }
        IsUseSkill(index);
    }
    public void IncreateHp(int index)
    {
        if (!IfUpgradeSkill(index))
        {
            return;
        }
        if (IfComplete(index))
        {
            return;
        }
        Skill skill = Skills[index].GetComponent<Skill>();
        int hp = PlayerPrefs.GetInt(gameObject.name + "HP", 0);
        hp += skill.detail.hpImport;
        PlayerPrefs.SetInt(gameObject.name + "HP", hp);
        foreach (var temp in effectGameObjects)
        {
            Solider solider;
            if(temp.tag=="Turret")
            {
                solider = temp.GetComponent<Turret>().solderPrafabs.GetComponent<Solider>();
            }
            else
            {
                solider=temp.GetComponent<Solider>();
            }
            SkillClickEffect.instance.IncreateHp(Skills[index].GetComponent<Skill>().detail.hpImport, solider);
        }
        IsUseSkill(index);
    }
    /// <summary>
    /// Needs spendable stars (SkillCanUse, or nowStar when unset) of at least needStar, and past
    /// index 0 the previous skill must have been used. The star test runs on every click, though
    /// stars are debited only on the first.
    /// </summary>
    private bool IfUpgradeSkill(int index)
    {
        if (PlayerPrefs.GetInt("SkillCanUse",MapManager.instance.nowStar) < Skills[index].GetComponent<Skill>().detail.needStar)
        {
            return false;
        }
        if (index == 0)
        {
            return true;
        }
        if (PlayerPrefs.GetInt(Skills[index - 1].GetComponent<Skill>().detail.skillName, 0) == 1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The type + index flag is set to 1 by IsCompeleteSkill.
    /// </summary>
    private bool IfComplete(int index)
    {
        if (PlayerPrefs.GetInt(Skills[index].GetComponent<Skill>().detail.skillType.ToString() + index.ToString(), 0) == 1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// For example, SkillCanUse 5 and needStar 2 leave 3 on a first use, and five first uses bring
    /// the slider to 1.0.
    /// </summary>
    private void IsUseSkill(int index)
    {
        SoundPlay();
        IsCompeleteSkill(index);
        if (PlayerPrefs.GetInt(Skills[index].GetComponent<Skill>().detail.skillName, 0) == 0)
        {
            PlayerPrefs.SetInt(Skills[index].GetComponent<Skill>().detail.skillName, 1);
            float tSlider = PlayerPrefs.GetFloat(Skills[index].GetComponent<Skill>().detail.skillType.ToString() + "Slider", 0);
            tSlider += 0.2f;
            slider.value = tSlider;
            PlayerPrefs.SetFloat(Skills[index].GetComponent<Skill>().detail.skillType.ToString() + "Slider", tSlider);
            int temp = PlayerPrefs.GetInt("SkillCanUse", MapManager.instance.nowStar);
            temp -= Skills[index].GetComponent<Skill>().detail.needStar;
            PlayerPrefs.SetInt("SkillCanUse", temp);
            MapManager.instance.skillTreeStarNumber.text = PlayerPrefs.GetInt("SkillCanUse", MapManager.instance.nowStar).ToString();
        }
    }

    /// <summary>
    /// With nowWillChange at 0 and needNumber 3, clicks one and two raise it to 1 and 2, and click
    /// three sets the flag, after which IfComplete blocks the skill.
    /// </summary>
    private void IsCompeleteSkill(int index)
    {
        Skill temp = Skills[index].GetComponent<Skill>();
        if (temp.nowWillChange < temp.needNumber-1)
        {
            temp.nowWillChange++;
        }
        else
        {
            PlayerPrefs.SetInt(temp.detail.skillType.ToString() + index.ToString(), 1);
        }
    }

    private void SoundPlay()
    {
        Gobel.SoundPlay(MapManager.instance.Sound, MapManager.instance.SkillClick);
    }
}
