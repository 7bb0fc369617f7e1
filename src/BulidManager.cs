/*
 * Routes left mouse clicks to the turret building panels and to skill targeting. When a skill is
 * pending, a held sprite follows the cursor each frame. The next click that is not over UI is
 * raycast against the Road layer to run the stored skill. Otherwise a click is raycast against
 * build slots and units to open the matching panel or info view. The selected slot (turrePlace)
 * and its data (nowTurreData) are shared with the panel buttons, which reach them through the
 * static instance. CreateTurret picks a panel from the slot's level, then fills in cost texts,
 * disabled overlays and icons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class BulidManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Other scripts reach the selected slot and the tier arrays through this
    /// reference, so only the last BulidManager to awake is reachable.
    /// </summary>
    public static BulidManager instance;
    /// <summary>
    /// Tier arrays, one per turret type. Index 0 is the level 1 prefab, whose Turret.property
    /// supplies the build cost. IfUpgrade compares a level against the array length to decide
    /// whether a further tier exists.
    /// </summary>
    public GameObject[] jianTurrets;
    public GameObject[] paoTurrets;
    public GameObject[] magicTurrets;
    public GameObject[] binTurrets;
    /// <summary>
    /// Replaced on each slot click. It is read by ShowUI, HideUI, DestroyTurret and the
    /// UICreateTurret buttons, so it must point at a real slot before any of them run.
    /// </summary>
    [HideInInspector]
    public CreateTurret turrePlace;//我们玩家鼠标点中的格子
    /// <summary>
    /// Reference to the selected slot's nowData, captured in CreateTurret. The cost and icon
    /// helpers read this instead of the slot.
    /// </summary>
    private TurretData nowTurreData;
    //UI面板
    public GameObject BuildTurret;
    public GameObject UpgradeTurret;
    public GameObject Level3Turret;
    public GameObject skillTurret;
    //建造不同的塔需要的价钱
    public Text initialJianM;
    public Text initialPaoM;
    public Text initialMagciM;
    public Text initialBinM;
    public Text upgradeM;
    public Text upgradeChoose1M;
    public Text upgradeChoose2M;
    //升级的禁言
    public GameObject upgradeForbidden;
    /// <summary>
    /// Overlays shown over the two level 3 choices when the matching tier index lies past the end
    /// of the type's tier array. HideUI turns them off again.
    /// </summary>
    public GameObject chooseForbidden1;
    public GameObject chooseForbidden2;

    public GameObject upgradeButton;
    public GameObject chooseButton;
    public GameObject maxButton;

    /// <summary>
    /// Button sprites swapped by JudgeGather: gather for the soldier turret type, gatherAttack for
    /// every other type.
    /// </summary>
    public Sprite gather;
    public Sprite gatherAttack;
    /// <summary>
    /// Chooses the action run on the next Road click: "summon", "stone" or "item". Any other value
    /// runs nothing but still clears the pending skill.
    /// </summary>
    [HideInInspector]
    public string skillName="";
    [HideInInspector]
    public bool isSkillClick = false;
    /// <summary>
    /// Cursor-following object for a pending skill. It is destroyed and set to null once the click
    /// that ends targeting lands.
    /// </summary>
    [HideInInspector]
    public GameObject shared;

    public AudioClip DestroyTurret_S;
    private void Awake()
    {
        instance = this;
    }
    private void Update()
    {
        // While a skill is pending, the held object tracks the cursor converted to world space.
        if(shared!=null&&isSkillClick==true)
        {
            shared.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);//精灵跟随鼠标
        }//球类点击跟随
        if(Input.GetMouseButtonDown(0))
        {
            
            // In skill mode a click never opens panels. It only resolves the skill or leaves it
            // waiting.
            if(isSkillClick)
            {
               
                var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A zero-direction raycast tests only the point under the cursor, limited to the
                // Road layer.
                RaycastHit2D hit2 = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, float.PositiveInfinity, LayerMask.GetMask("Road"));
                // Clicks over UI elements are ignored here, so the skill stays pending.
                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    if (hit2.collider != null && isSkillClick == true && hit2.collider.tag == "Road")
                    {
                        if (skillName == "summon")
                        {
                            GameManager.instance.Summon(mousePos);
                        }
                        else if (skillName == "stone")
                        {
                            GameManager.instance.DownStone(mousePos);
                        }
                        else if (skillName == "item")
                        {
                            // For "item", the selected slot's turret takes the clicked point as
                            // the soldiers' rally point and sends them there through ItemChange.
                            turrePlace.Turret.GetComponent<Turret>().itemPosition = mousePos;
                            turrePlace.Turret.GetComponent<Turret>().ItemChange();
                        }

                    }
                    // isSkillClick is always true inside this branch. So the skill is cleared only
                    // when the ray hit a Road-layer collider, even one whose tag is not Road. A
                    // miss keeps it pending for another click.
                    if ((isSkillClick == true && hit2.collider != null) || isSkillClick == false)//清除跟随鼠标的精灵
                    {
                        Destroy(shared);
                        shared = null;
                        isSkillClick = false;
                        skillName = "";
                    }
                }
            }
            else
            {
                // Two point raycasts: one on the CreatTurret layer for build slots, one on the
                // Role layer for enemies and soldiers. A slot hit takes priority.
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, float.PositiveInfinity, LayerMask.GetMask("CreatTurret"));
                RaycastHit2D hit1 = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, float.PositiveInfinity, LayerMask.GetMask("Role"));

                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    if (hit.collider != null && hit.collider.tag == "CreateTurret")
                    {
                        GameManager.instance.SoundPlay(GameManager.instance.ButtonClick_S);//点击聚集地的音乐
                        // Closing the old panel first hides the previous turret's attack range and
                        // overlays, which HideUI finds through turrePlace before it is replaced.
                        HideUIall();
                        turrePlace = hit.collider.GetComponent<CreateTurret>();//我们玩家点中的格子组件
                        CreateTurret();
                        GameManager.instance.TurretInform(hit.collider.gameObject);
                    }
                    else
                    {
                        if (hit1.collider != null && (hit1.collider.tag == "Enemy" || hit1.collider.tag == "Soldier"))
                        {
                            HideUIall();
                            GameManager.instance.PeopleInform(hit1.collider.gameObject);
                        }
                        else
                        {
                            // Clicking empty world space closes any open panel and the info views.
                            HideUIall();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Shows a panel at pos. For any panel but the build panel, the selected turret's AttackRange
    /// child is enabled, so a built turret must have that child.
    /// </summary>
    private void ShowUI(GameObject thisUI,Vector3 pos)
    {
        if(turrePlace.Turret!=null&&thisUI!=BuildTurret)
        {
            turrePlace.Turret.transform.Find("AttackRange").gameObject.SetActive(true);
        }
        thisUI.SetActive(true);
        thisUI.transform.position = pos;
        JudgeGather();
    }
    /// <summary>
    /// Hides a panel and undoes what ShowUI and the cost helpers turned on. It also closes all
    /// three GameManager info panels.
    /// </summary>
    public void HideUI(GameObject thisUI)
    {
        if(thisUI==UpgradeTurret)
        {
            upgradeForbidden.SetActive(false);
        }
        if(thisUI==Level3Turret)
        {
            chooseForbidden1.SetActive(false);
            chooseForbidden2.SetActive(false);
        }
        // Uses the current turrePlace, so it has to run before the selection changes, or the wrong
        // turret's range would be hidden.
        if(turrePlace.Turret!=null&&thisUI!=BuildTurret)
        {
            turrePlace.Turret.transform.Find("AttackRange").gameObject.SetActive(false);
        }
        thisUI.SetActive(false);
        GameManager.instance.turretBininform.SetActive(false);
        GameManager.instance.turretinfrom.SetActive(false);
        GameManager.instance.peopleinfrom.SetActive(false);//关闭人和塔的信息面板
    }
    private void HideUIall()
    {
        // Hides only the first active panel found in this order.
        if (UpgradeTurret.activeInHierarchy)
        {
            HideUI(UpgradeTurret);
        }
        else if (skillTurret.activeInHierarchy)
        {
            HideUI(skillTurret);
        }
        else if (Level3Turret.activeInHierarchy)
        {
            HideUI(Level3Turret);
        }
        else if (BuildTurret.activeInHierarchy)
        {
            HideUI(BuildTurret);
        }
    }
    //建造
    public void CreateTurret()//判断建造还是升级（用于触发塔的UI，点击选择建造的塔）
    {
        // Empty slot: build panel. Level 1 or 2: single upgrade panel. Level 3: two-choice panel.
        // Level 4: skill panel, but only when the data has isSkill set; otherwise nothing opens.
        nowTurreData = turrePlace.nowData;//当前塔的数据
        if (turrePlace.isNull)
        {
            ShowUI(BuildTurret, turrePlace.transform.position);
            BuildTurretMoney();
        }
        else
        {
            if (turrePlace.TurretLevel == 1 || turrePlace.TurretLevel == 2)
            {
                // Upgrade panels sit 0.425 units above the slot centre.
                ShowUI(UpgradeTurret, turrePlace.transform.position + new Vector3(0, 0.425f, 0));
                UpgradeTurretMoney();
            }
            else if (turrePlace.TurretLevel == 3)
            {
                ShowUI(Level3Turret, turrePlace.transform.position + new Vector3(0, 0.425f, 0));
                Level3UpgradeMoney();
                Level3ICON();
            }
            else if(turrePlace.TurretLevel==4&&turrePlace.nowData.isSkill)
            {
                ShowUI(skillTurret, turrePlace.transform.position + new Vector3(0, 0.425f, 0));
                SkillInform();
            }

        }
    }
    public void DestroyTurret()
    {
        GameManager.instance.SoundPlay(DestroyTurret_S);
        Turret turret = turrePlace.Turret.GetComponent<Turret>();
        // Soldiers are pooled objects, so they go back to the pool rather than being destroyed
        // with the turret.
        if (turret.property.type==TurretType.BinTurret)
        {
            foreach (GameObject obj in turret.Solders)
            {
               ObjcetPool.instance.Add(obj.GetComponent<Solider>().solderType, obj);
            }//销毁营地里的士兵
            
        }
        Destroy(turrePlace.Turret);//毁掉炮台
        turrePlace.Turret = null;
        // The slot gets a fresh TurretData, so it no longer points at a tier prefab's data. It
        // returns to level 0 and empty.
        turrePlace.nowData = new TurretData();
        turrePlace.isNull = true;
        turrePlace.TurretLevel = 0;

        // Closes whichever upgrade or skill panel was open.
        if (UpgradeTurret.activeInHierarchy)
        {
            HideUI(UpgradeTurret);
        }
        else if (skillTurret.activeInHierarchy)
        {
            HideUI(skillTurret);
        }
        else if (Level3Turret.activeInHierarchy)
        {
            HideUI(Level3Turret);
        }
    }
    //改变显示
    private void BuildTurretMoney()
    {
        // Build costs always come from tier 0 of each type's array.
        initialBinM.text = binTurrets[0].GetComponent<Turret>().property.nowCost.ToString();
        initialJianM.text = jianTurrets[0].GetComponent<Turret>().property.nowCost.ToString();
        initialMagciM.text = magicTurrets[0].GetComponent<Turret>().property.nowCost.ToString();
        initialPaoM.text = paoTurrets[0].GetComponent<Turret>().property.nowCost.ToString();
    }
    private void UpgradeTurretMoney()
    {
        // The overlay shows when the type's tier array has no entry at the current level index.
        // Example: level 2 with a 3-entry array gives 3 <= 2, false, so upgrading stays allowed.
        upgradeForbidden.SetActive(IfUpgrade(turrePlace.TurretLevel,nowTurreData.type));
        upgradeM.text=nowTurreData.UpgradeCosts[0].ToString();
    }
    private void Level3UpgradeMoney()//3级有两个建造选择
    {
        // Choice 1 needs tier index 3 and choice 2 needs index 4. With 4 tiers, IfUpgrade(3) is 4
        // <= 3, false, and IfUpgrade(4) is 4 <= 4, true, so only choice 2 is blocked.
        chooseForbidden1.SetActive(IfUpgrade(3, nowTurreData.type));
        chooseForbidden2.SetActive(IfUpgrade(4, nowTurreData.type));
        upgradeChoose1M.text = nowTurreData.UpgradeCosts[0].ToString();
        upgradeChoose2M.text = nowTurreData.UpgradeCosts[1].ToString();
       
    }
    private void Level3ICON()
    {
        // Relies on children named choose1 and choose2 and on chooseIcon holding at least two
        // sprites.
        Level3Turret.transform.Find("choose1").gameObject.GetComponent<Image>().sprite = nowTurreData.chooseIcon[0];
        Level3Turret.transform.Find("choose2").gameObject.GetComponent<Image>().sprite = nowTurreData.chooseIcon[1];
    }
    private void SkillInform()
    {
        // Skill icons fill children 2 to 4 of the skill panel. Three icons show all three slots,
        // and two icons hide the third slot. Any other length leaves the panel as it was.
        if(nowTurreData.skillsIcon.Length==3)
        {
            for(int i=2;i<5;i++)
            {
                skillTurret.transform.GetChild(i).gameObject.SetActive(true);
                skillTurret.transform.GetChild(i).gameObject.GetComponent<Image>().sprite = nowTurreData.skillsIcon[i-2];
            }
        }
        else if(nowTurreData.skillsIcon.Length==2)
        {
            skillTurret.transform.GetChild(2).gameObject.GetComponent<Image>().sprite = nowTurreData.skillsIcon[0];
            skillTurret.transform.GetChild(4).gameObject.SetActive(false);
            skillTurret.transform.GetChild(3).gameObject.GetComponent<Image>().sprite = nowTurreData.skillsIcon[1];
        }

    }
    private void JudgeGather()//聚集值
    {
        // With no data the button sprites are left unchanged.
        if(turrePlace.nowData==null)
        {
            return;
        }
        if (turrePlace.nowData.type == TurretType.BinTurret)
        {
            upgradeButton.GetComponent<Image>().sprite = gather;
            chooseButton.GetComponent<Image>().sprite = gather;
            maxButton.GetComponent<Image>().sprite = gather;
        }
        else
        {
            upgradeButton.GetComponent<Image>().sprite = gatherAttack;
            chooseButton.GetComponent<Image>().sprite = gatherAttack;
            maxButton.GetComponent<Image>().sprite = gatherAttack;
        }
    }

    /// <summary>
    /// Returns true, meaning the upgrade is blocked, when the tier index level does not exist for
    /// the type. Any type not listed, PaoTurret included, is checked against the pao array.
    /// </summary>
    private bool IfUpgrade(int level,TurretType type)
    {
        switch(type)
        {
            case TurretType.JianTurret:
                return jianTurrets.Length <= level;
            case TurretType.BinTurret:
                return binTurrets.Length <=level;
            case TurretType.MagicTurret:
                return magicTurrets.Length <= level;
            default:
                return paoTurrets.Length <= level;
        }
    }
}
