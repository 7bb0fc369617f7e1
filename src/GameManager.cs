/*
 * Runs one battle scene: it holds player health, money and wave progress and shows them in labels,
 * and each frame it checks for victory and advances the summon and meteor cooldown sliders. The
 * skill buttons hand a placement object to BulidManager, and Summon or DownStone then spawn pooled
 * units or meteors and start their cooldown. The pause, retry and map buttons set Time.timeScale
 * and save level completion and stars in PlayerPrefs. The info panels read unit and turret
 * properties, and the volume of both audio sources is stored under one PlayerPrefs key.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so other scripts can reach it only after this object's Start has run.
    /// </summary>
    public static GameManager instance;
    /// <summary>
    /// Starting health; nowHp is reset to it in Start, and StarNumber's bands assume about 20.
    /// </summary>
    public int hp = 20;
    public int nowHp;
    public int money;
    /// <summary>
    /// The victory check in Update needs nowLevel to equal levelNumber, and the label starts as
    /// "0/levelNumber".
    /// </summary>
    public int levelNumber; public int nowLevel;
    /// <summary>
    /// Live enemy count; victory also needs it to be zero.
    /// </summary>
    public int Enemynumber;
    public Text hpText;
    public Text moneyText;
    public Text nowLevelText;
    Animator moneyAnimator;
    public GameObject SummonPrefabs;
    public GameObject StonePrefabs;
    public GameObject DownSPrefabs;
    /// <summary>
    /// Summon spawns every entry except one picked at random, so with three entries two units
    /// appear.
    /// </summary>
    public GameObject[] binPrefabs;
    public Slider summonSlider;
    public Slider downstoneSlider;
    /// <summary>
    /// Cooldown lengths in seconds, counted with scaled time, so they stop while the game is
    /// paused.
    /// </summary>
    public float timeSummon = 10f;
    public float timeDownStone = 30f;
    /// <summary>
    /// While true, the matching card is locked and Update counts nowTimeS up to the cooldown
    /// length.
    /// </summary>
    bool isTimeSummon;
    bool isTimeDown;
    float nowTimeS;
    float nowTimeD;
    public GameObject pausePanel;
    public GameObject peopleinfrom;
    public GameObject turretinfrom; public GameObject turretBininform;
    public GameObject ResultUI;
    /// <summary>
    /// Becomes true once and stays true, so the victory branch in Update fires only once and later
    /// ChangeHp calls pass true to ResultShow.
    /// </summary>
    bool isVictory;
    public GameObject enemyIcon;
    //音乐部分
    public AudioSource Sound;
    public AudioSource background;
    public Slider soundSlider;
    public AudioClip ButtonClick_S;
    public AudioClip DownStone_S;
    public AudioClip Victory_S;
    public AudioClip ShowStar_S;
    public AudioClip Hpdown_S;
    /// <summary>
    /// Time.timeScale is global and keeps its value across scene loads, so a scene left while
    /// paused would start frozen without the reset in Awake.
    /// </summary>
    public AudioClip StartWar_s; private void Awake()
    {
        Time.timeScale = 1;//回复正常速度
    }
    void Start()
    {
        instance = this;
        moneyAnimator = moneyText.GetComponent<Animator>();
        nowHp = hp;
        hpText.text = hp.ToString();
        moneyText.text = money.ToString();
        // Progress always starts at zero here, whatever nowLevel holds.
        nowLevelText.text = "0/" + levelNumber.ToString();
        SoundSet();
    }
    void Update()
    {
        // All four conditions must hold in the same frame, so a wave counter that reaches
        // levelNumber while enemies remain waits until Enemynumber falls to 0.
        if (!isVictory && nowLevel == levelNumber && nowHp > 0 && Enemynumber == 0)//胜利
        {
            isVictory = true;
            SoundPlay(Victory_S);
            StartCoroutine(ResultShow(isVictory));
        }
        if (isTimeSummon)
        {
            if (nowTimeS >= timeSummon)
            {
                isTimeSummon = false;
                nowTimeS = 0;
            }
            else
            {
                // The slider drains from full to empty; for example, with timeSummon 10 and
                // nowTimeS 2.5 it shows 1 - 0.25 = 0.75.
                summonSlider.value = 1f - nowTimeS / timeSummon;
                nowTimeS += Time.deltaTime;
            }
        }
        // Same countdown as the summon card, using nowTimeD and timeDownStone.
        if (isTimeDown)
        {
            if (nowTimeD >= timeDownStone)
            {
                isTimeDown = false;
                nowTimeD = 0;
            }
            else
            {
                downstoneSlider.value = 1f - nowTimeD / timeDownStone;
                nowTimeD += Time.deltaTime;
            }
        }
    }
    public void ChangeHp()
    {
        SoundPlay(Hpdown_S);
        // Each call takes exactly one point; at zero or below the label is clamped to 0 and the
        // result screen opens in defeat mode unless victory was already set.
        nowHp--;
        if (nowHp <= 0)
        {
            hpText.text = (0).ToString();
            StartCoroutine(ResultShow(isVictory));
        }
        else
            hpText.text = nowHp.ToString();
    }
    /// <summary>
    /// The amount is subtracted at once, but the label changes only after the 0.5 second "Sub"
    /// animation in SubMoney.
    /// </summary>
    public void ChangeMoney(int m)
    {
        money -= m;
        StartCoroutine("SubMoney");
    }
    public void WarnMoney()
    {
        moneyAnimator.SetTrigger("Warn");
    }
    IEnumerator SubMoney()
    {
        moneyAnimator.SetTrigger("Sub");
        yield return new WaitForSeconds(0.5f);
        moneyText.text = money.ToString();
    }
    /// <summary>
    /// Does nothing while the summon cooldown runs; otherwise it creates the placement object and
    /// marks the pending skill as "summon" on BulidManager.
    /// </summary>
    public void ClickSummon()//召唤卡
    {
        if (!isTimeSummon)
        {
            //创建召唤阴影
            GameObject go = Instantiate(SummonPrefabs);
            BulidManager.instance.shared = go;
            BulidManager.instance.isSkillClick = true;
            BulidManager.instance.skillName = "summon";
        }
    }
    public void Summon(Vector3 pos)//召唤生物
    {
        // Random.Range with int arguments excludes the upper bound, so the skipped index is 0, 1
        // or 2.
        int number = Random.Range(0, 3);
        int k = 0;
        for (int i = 0; i < binPrefabs.Length; i++)
        {
            if (i != number)
            {
                // The first spawned unit goes up and to the right of pos and every later one goes
                // down and to the left, so two units do not overlap.
                if (k == 0)
                {
                    k = 1;
                    ObjcetPool.instance.Get(binPrefabs[i].GetComponent<Solider>().summonType, pos + new Vector3(0.3f, 0.075f, 0));
                }
                else
                {
                    ObjcetPool.instance.Get(binPrefabs[i].GetComponent<Solider>().summonType, pos + new Vector3(-0.3f, -0.075f, 0));
                }
            }
        }

        // The cooldown starts only when the summon is actually placed, not when the card is
        // clicked.
        isTimeSummon = true;
        summonSlider.value = 1f;
    }
    //召唤陨石卡
    public void ClickStone()//陨石卡
    {
        // Same pattern as ClickSummon, blocked while the meteor cooldown runs, with skill name
        // "stone".
        if (!isTimeDown)
        {
            GameObject go = Instantiate(StonePrefabs);
            BulidManager.instance.shared = go;
            BulidManager.instance.isSkillClick = true;
            BulidManager.instance.skillName = "stone";
        }
    }
    public void DownStone(Vector3 pos)//召唤陨石
    {
        StartCoroutine(CreateStone(pos));

    }
    /// <summary>
    /// The sound, cooldown and full slider are set before the first yield, so the card locks at
    /// once while the meteors keep falling over the next frames.
    /// </summary>
    IEnumerator CreateStone(Vector3 pos)
    {
        SoundPlay(DownStone_S);
        isTimeDown = true;
        downstoneSlider.value = 1f;
        // The int overload gives 5 to 8 meteors.
        int number = Random.Range(5, 9);//生成陨石个数
        Vector3[] startPos = new Vector3[4];
        // Four spawn points sit about 6 units above the target, spread a little sideways, and each
        // meteor picks one at random.
        Vector3 startP = pos + new Vector3(0, 6, 0);
        startPos[0] = startP;
        startPos[1] = startP + new Vector3(0.5f, -0.4f, 0);
        startPos[2] = startP + new Vector3(1f, -0.2f, 0);
        startPos[3] = startP + new Vector3(-0.25f, -0.7f, 0);
        for (int i = 0; i < number; i++)
        {
            int t = Random.Range(0, 4);
            GameObject go = ObjcetPool.instance.Get(DownStone_Type.Stone, startPos[t]);
            // Turns the pooled object by -90 degrees about the z axis on every spawn, because a
            // reused object may still hold another rotation.
            go.transform.rotation = Quaternion.AngleAxis(-90, Vector3.forward);
            // With 5 to 8 meteors 0.2 seconds apart, the shower lasts about 1 to 1.6 seconds of
            // scaled time.
            yield return new WaitForSeconds(0.2f);
        }
    }
    //道具卡
    public void ClickItem()
    {
        // Reuses the summon placement prefab but tags the skill as "item", and checks no cooldown.
        GameObject go = Instantiate(SummonPrefabs);
        BulidManager.instance.shared = go;
        BulidManager.instance.isSkillClick = true;
        BulidManager.instance.skillName = "item";
    }
    public void ClickPause()
    {
        SoundPlay(ButtonClick_S);
        pausePanel.SetActive(true);
        // A timeScale of 0 also freezes Update's cooldowns and every WaitForSeconds coroutine.
        Time.timeScale = 0;//停止游戏
    }
    /// <summary>
    /// Closes the pause panel and restores normal speed.
    /// </summary>
    public void HealAni()
    {
        SoundPlay(ButtonClick_S);
        pausePanel.SetActive(false);
        Time.timeScale = 1;
    }
    public void BackMap()
    {
        SoundPlay(ButtonClick_S);
        // The completion flag is written as 1 only after a win and never overwrites a stored 2;
        // the key is the string under "nowLevel" followed by "isComplete".
        if (isVictory && PlayerPrefs.GetInt(PlayerPrefs.GetString("nowLevel") + "isComplete") != 2)
            PlayerPrefs.SetInt(PlayerPrefs.GetString("nowLevel") + "isComplete", 1);
        SceneManager.LoadScene("Map");


    }
    public void Again()
    {
        SoundPlay(ButtonClick_S);
        if (isVictory && PlayerPrefs.GetInt(PlayerPrefs.GetString("nowLevel") + "isComplete") != 2)
            PlayerPrefs.SetInt(PlayerPrefs.GetString("nowLevel") + "isComplete", 1);
        // Load waits with yield return null, which still runs while timeScale is 0, and the reset
        // on the next line also makes the time scale normal before the new scene starts.
        StartCoroutine(Load());
        Time.timeScale = 1;

    }
    IEnumerator Load()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay");
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
    /// <summary>
    /// Spawner panels that ClickEnemyIcon starts all together.
    /// </summary>
    public List<GameObject> enemyCreatePanel = new List<GameObject>();
    //人物信息
    public void PeopleInform(GameObject go)
    {
        peopleinfrom.SetActive(true);
        // The panel's children are found by name, so renaming "icon", "Name", "HpSilder",
        // "attackN", "Armor" or "Spell" in the prefab breaks this method.
        Image icon = peopleinfrom.transform.Find("icon").gameObject.GetComponent<Image>();//头像
        Text nameT = peopleinfrom.transform.Find("Name").gameObject.GetComponent<Text>();//姓名
        GameObject hp = peopleinfrom.transform.Find("HpSilder").gameObject;
        Text at = peopleinfrom.transform.Find("attackN").GetChild(0).gameObject.GetComponent<Text>();//攻击
        GameObject Armor = peopleinfrom.transform.Find("Armor").gameObject;//盔甲
        GameObject Spell = peopleinfrom.transform.Find("Spell").gameObject;//抵抗
        if (go.tag == "Enemy")
        {
            Enemy model = go.GetComponent<Enemy>();
            icon.sprite = model.property.icon;
            nameT.text = model.property.enemyName;
            // A negative nowHp is shown as 0; the text sits on child index 2 of the HP slider.
            if (model.nowHp <= 0)
                hp.transform.GetChild(2).GetComponent<Text>().text = 0 + "/" + model.property.HP.ToString();
            else
                hp.transform.GetChild(2).GetComponent<Text>().text = model.nowHp.ToString() + "/" + model.property.HP.ToString();

            hp.GetComponent<Slider>().value = model.property.hpSilder.value;
            // The attack range is damage plus or minus 2; for example, damage 10 shows "8-12".
            at.text = (model.property.damage - 2).ToString() + "-" + (model.property.damage + 2).ToString();
            InformArmorSpell(Armor, model.property.armor);
            InformArmorSpell(Spell, model.property.spells);
        }
        else if (go.tag == "Soldier")
        {
            Solider model = go.GetComponent<Solider>();
            icon.sprite = model.property.icon;
            nameT.text = model.property.enemyName;
            if (model.nowHp <= 0)
                hp.transform.GetChild(2).GetComponent<Text>().text = 0 + "/" + model.property.HP.ToString();
            else
                hp.transform.GetChild(2).GetComponent<Text>().text = model.nowHp.ToString() + "/" + model.property.HP.ToString();

            hp.GetComponent<Slider>().value = model.property.hpSilder.value;
            at.text = (model.property.damage - 2).ToString() + "-" + (model.property.damage + 2).ToString();
            InformArmorSpell(Armor, model.property.armor);
            InformArmorSpell(Spell, model.property.spells);
        }

    }
    //塔信息
    public void TurretInform(GameObject go)
    {
        CreateTurret turret = go.GetComponent<CreateTurret>();
        // An empty build spot shows no panel.
        if (turret.isNull)
            return;
        Turret tur = turret.Turret.GetComponent<Turret>();
        // Barracks turrets show the stats of the soldier prefab they spawn, with an attack range
        // of damage -3 to damage +5, and return before the generic panel.
        if (tur.property.type == TurretType.BinTurret)
        {
            turretBininform.SetActive(true);
            turretBininform.transform.Find("icon").gameObject.GetComponent<Image>().sprite = tur.property.icon;
            turretBininform.transform.Find("Name").gameObject.GetComponent<Text>().text = tur.property.name;
            turretBininform.transform.Find("SolderHP").GetChild(0).GetComponent<Text>().text = tur.solderPrafabs.GetComponent<Solider>().property.HP.ToString();
            turretBininform.transform.Find("attackN").GetChild(0).GetComponent<Text>().text = (tur.solderPrafabs.GetComponent<Solider>().property.damage - 3).ToString() + "-" + (tur.solderPrafabs.GetComponent<Solider>().property.damage + 5).ToString();

            InformArmorSpell(turretBininform.transform.Find("Armor").gameObject, tur.solderPrafabs.GetComponent<Solider>().property.armor);
            InformArmorSpell(turretBininform.transform.Find("Spell").gameObject, tur.solderPrafabs.GetComponent<Solider>().property.spells);
            return;
        }

        turretinfrom.SetActive(true);
        turretinfrom.transform.Find("icon").gameObject.GetComponent<Image>().sprite = tur.property.icon;
        turretinfrom.transform.Find("Name").gameObject.GetComponent<Text>().text = tur.property.name;
        // Other turrets show damage plus or minus 4 and a speed label from AttackSpeed.
        turretinfrom.transform.Find("attackN").GetChild(0).GetComponent<Text>().text = (tur.property.damage - 4).ToString() + "-" + (tur.property.damage + 4).ToString();
        turretinfrom.transform.Find("attackSpeed").GetChild(0).GetComponent<Text>().text = AttackSpeed(tur.property.Ratetime);
    }
    //检测攻击速度
    string AttackSpeed(float Ratetime)
    {
        // The bands run from fastest to slowest: up to 0.5, up to 1, up to 1.5 and up to 2 seconds
        // between shots; for example, Ratetime 0.8 gets the second label.
        if (Ratetime <= 0.5)
            return "快";
        else if (Ratetime <= 1)
            return "较快";
        else if (Ratetime <= 1.5)
            return "较慢";
        else if (Ratetime <= 2)
            return "慢";
        // A Ratetime above 2 matches no band, so the label text becomes null.
        return null;
    }
    void InformArmorSpell(GameObject a, int x)
    {
        // Hides all three icons first, so a value smaller than the last one leaves no stale icons.
        for (int i = 0; i < 3; i++)
        {
            a.transform.GetChild(i).gameObject.SetActive(false);
        }
        // Shows the first x icons; for example, x = 2 shows children 0 and 1, and x = 0 shows
        // none.
        for (int i = 0; i < x; i++)
        {
            a.transform.GetChild(i).gameObject.SetActive(true);
        }
    }
    int StarNumber()
    {
        // Health 18 to 20 gives 3 stars, 10 to 17 gives 2, and anything lower gives 1.
        int number = 1;
        if (nowHp >= 18 && nowHp <= 20)
            number = 3;
        else if (nowHp >= 10 && nowHp < 18)
            number = 2;
        return number;
    }
    IEnumerator ShowStar(int count, GameObject go)
    {
        // Reveals one star child every 0.5 seconds with a sound, so three stars take about 1.5
        // seconds.
        for (int i = 0; i < count; i++)
        {
            SoundPlay(ShowStar_S);
            go.transform.GetChild(i).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// Child 0 of ResultUI is the victory view and child 1 is the defeat view; both appear after a
    /// 1 second delay.
    /// </summary>
    IEnumerator ResultShow(bool isvictroy)//结算界面
    {
        ResultUI.SetActive(true);
        yield return new WaitForSeconds(1f);
        if (isvictroy)
        {
            ResultUI.transform.GetChild(0).gameObject.SetActive(true);
            //刷新数据,星级大于原来星级
            int starNumber = StarNumber();
            // The best star count per level is stored under the level's own name and is 0 if the
            // level was never won.
            int oldNumber = PlayerPrefs.GetInt(PlayerPrefs.GetString("nowLevel"), 0);
            if (starNumber > oldNumber)
            {
                //第x关卡达成x星
                //获得的星星总数
                int allStar = PlayerPrefs.GetInt("AllStar", 0);//原来星级
                //减去之前的星星，加上新的星星
                PlayerPrefs.SetInt("AllStar", allStar - oldNumber + starNumber);//获得星级
                // Only the gain is added; for example, going from 1 to 3 stars with AllStar 5
                // stores 5 - 1 + 3 = 7, and SkillCanUse rises by the same 2.
                PlayerPrefs.SetInt("SkillCanUse", PlayerPrefs.GetInt("SkillCanUse", 0) - oldNumber + starNumber);//可以解锁的卡槽数量

                PlayerPrefs.SetInt(PlayerPrefs.GetString("nowLevel"), starNumber);//记录星星数量
            }
            // The stars earned in this run are shown even when they do not beat the saved record.
            StartCoroutine(ShowStar(starNumber, ResultUI.transform.GetChild(0).GetChild(0).gameObject));

        }
        else//失败
        {
            ResultUI.transform.GetChild(1).gameObject.SetActive(true);
        }
    }
    //开始游戏
    public void ClickEnemyIcon()
    {
        // Every spawner in the list starts at once and has isOne set to false, and the start icon
        // is hidden so the call cannot be repeated from it.
        foreach (GameObject go in enemyCreatePanel)
        {
            go.GetComponent<EnemyCreate>().isStart = true;
            go.GetComponent<EnemyCreate>().isOne = false;
        }
        enemyIcon.SetActive(false);
        SoundPlay(StartWar_s);
    }
    public void SoundPlay(AudioClip audioClip)
    {
        // All sound effects go through the single Sound source.
        Gobel.SoundPlay(Sound, audioClip);
    }
    public void ChangeSound()//改变音量
    {
        // The slider value is saved first and then read back, so both sources always match the
        // stored setting.
        PlayerPrefs.SetFloat("Sound", soundSlider.value);
        background.volume = PlayerPrefs.GetFloat("Sound", 1);
        Sound.volume = PlayerPrefs.GetFloat("Sound", 1);
    }
    public void SoundSet()//更新
    {
        // Run from Start so that the slider and volumes match the saved value, which defaults to 1
        // when none is stored.
        background.volume = PlayerPrefs.GetFloat("Sound", 1);
        Sound.volume = PlayerPrefs.GetFloat("Sound", 1);
        soundSlider.value = PlayerPrefs.GetFloat("Sound", 1);
    }


}
