/*
 * Runs the level-select map. It opens the skill, settings and level-info panels under BlackBg,
 * selects a level when a CheckPoint collider is clicked, and starts loading that level. Progress
 * lives in PlayerPrefs during play and is copied to and from one JSON file per save slot, numbered
 * by Gobel.index, under StreamingAssets. Load runs in Awake only on the first map entry after the
 * start menu; LoadStart sets Gobel.isFirst again and saves, so the next entry reloads the slot.
 * SkillClickEffect.instance adds and restores the skill part of each save.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;

public class MapManager : MonoBehaviour
{
    public static MapManager instance;//单例模式保证全局只有一份
    public int StarNumber;          //用来显示拿到的星星总数
    public int nowStar;
    public Text textStarNumber;     //上首显示拿到的星星总数 
    public Text skillTreeStarNumber;    //技能树剩余的分数     
    public GameObject BlackBg;      //各项按钮面板弹出后 背景变暗
    private Transform SKillTree;    //技能树UI面板
    private Transform SetUpMenu;    //设置UI面板
    private Transform LevelMenu;    //关卡简历UI面板
    [HideInInspector]
    public CheckPoint check;        //关卡点
    public AudioClip ButtonClick;   //通用按钮点击音效
    public AudioClip SkillClick;    //技能树点击音效
    public AudioSource Sound;       //用来播放的声音
    public Slider soundSlider;      //音量滑动条

    private void Awake()
    {
        if(Gobel.isFirst == true)
        {
            // Load fills PlayerPrefs before nowStar is read below, and it needs
            // SkillClickEffect.instance to exist already.
            Load();
            Gobel.isFirst = false;
        }
        // Restores normal time speed whenever the map opens.
        Time.timeScale = 1;
        instance = this;
        nowStar = PlayerPrefs.GetInt("AllStar",0);
        SoundSet();
    }
    void Start()
    {
        textStarNumber.text = nowStar.ToString() + "/" + StarNumber.ToString() ;
        // Panel order under BlackBg is fixed: child 0 is the skill tree, 1 the settings and 2 the
        // level info.
        SKillTree = BlackBg.transform.GetChild(0);
        SetUpMenu = BlackBg.transform.GetChild(1);
        LevelMenu = BlackBg.transform.GetChild(2);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A zero-direction ray at the clicked world point finds the 2D collider under the
            // cursor.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, Mathf.Infinity);
            // Clicks over UI are ignored, so pressing a panel button does not also select a level
            // behind it.
            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) 
            {
                if (hit.collider != null)
                {
                    if (hit.collider.tag == "CheckPoint")
                    {
                        check = hit.collider.gameObject.GetComponent<CheckPoint>();
                        ClickLevelMenu();
                    }
                }
            }
        }
       
    }
    //UI面板设置的代码块
    //技能树面板
    public void ClickSkill()
    {
        BlackBg.SetActive(true);
        SKillTree.gameObject.SetActive(true);
        Gobel.SoundPlay(Sound, ButtonClick);
        // If no SkillCanUse key exists, the total star count is shown instead.
        skillTreeStarNumber.text = PlayerPrefs.GetInt("SkillCanUse",nowStar).ToString();
    }
    //设置面板
    public void ClickSetMenu()
    {
        BlackBg.SetActive(true);
        Gobel.SoundPlay(Sound, ButtonClick);
        SetUpMenu.gameObject.SetActive(true);
    }
    //关卡信息面板
    public void ClickLevelMenu()
    {
        
        BlackBg.SetActive(true);
        Gobel.SoundPlay(Sound, ButtonClick);
        LevelMenu.gameObject.SetActive(true);
        LevelContentChange();
    }
    //关闭面板，面板下的值会重置为零
    public void CloseUI( GameObject go)
    {
        // Only the level panel needs its icons blackened again, since LevelContentChange only
        // whitens them.
        if(go.name == "CheckPointUI")
        {
            LevelCloseReset();
        }
        Gobel.SoundPlay(Sound, ButtonClick);
        go.SetActive(false);
        BlackBg.SetActive(false);
    }
    //关卡简历面板上的内容都会根据此时点击的不同关卡而呈现不同的信息
    private void LevelContentChange()
    {
        // Children are found by name and index, so renaming or reordering the panel's objects
        // changes what these lookups find.
        LevelMenu.Find("Map").GetChild(0).GetComponent<Image>().sprite = check.Map;//地图面板+图片的更改
        GameObject stars = LevelMenu.Find("Star").gameObject;//面板中得到的荣耀界面
                                                           //英雄和肥钢模式
        if (check.isHeroGameMode)
        {
            // Children 3 and 4 are the two medals; earned stars light children from 0 upward.
            stars.transform.GetChild(3).GetComponent<Image>().color = Color.white;
        }
        if(check.isStellGameMode)
        {
            stars.transform.GetChild(4).GetComponent<Image>().color = Color.white;
        }
        for (int i = 0; i < check.starnumber; i++)
        {
            stars.transform.GetChild(i).GetComponent<Image>().color = Color.white;
        }
        LevelMenu.Find("Title").GetChild(0).GetComponent<Text>().text = check.thisLevel.ToString() + "." + check.nameLevel;
        LevelMenu.Find("Content").GetChild(1).GetChild(1).GetComponent<Text>().text = check.descirpt;
    }

    //星星的显示和不显示信息
    private void LevelCloseReset()
    { 
        GameObject stars = LevelMenu.Find("Star").gameObject;
        for (int i = 0; i < 5; i++)
        {
            stars.transform.GetChild(i).GetComponent<Image>().color = Color.black;
        }
    }

    //点击即将开始文字  进入幻灯片阶段
    public void LoadLevel()
    {
        Gobel.isLoading = "Level";
        // LevelLoading later loads this "Level"+thisLevel name from Resources.
        PlayerPrefs.SetString("nowLevel", "Level" + check.thisLevel.ToString());
        // The Loading scene reads Gobel.isLoading to choose Gameplay.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
        
    }

    //回到主菜单
    public void LoadStart()
    {
        SceneManager.LoadScene("StartMenu");
        // isFirst is set again so the slot is reloaded the next time the map opens.
        Gobel.isFirst = true;
        Save();
    }

    ///变量说明
    ///thisLevel 此时关卡
    ///nowStar 此时拥有的星级
    /// Allstar 全游戏拥有的星级
    ///Load  Save


    //提出所要保存的数据
    SaveData SaveDataFile()
    {
        SaveData saveData = new SaveData();
        saveData.Allstar = PlayerPrefs.GetInt("AllStar",0);
        saveData.SkillCanUse = PlayerPrefs.GetInt("SkillCanUse", 0);

        // Levels 1 to 23 are saved, under the same keys CheckPoint reads.
        for (int i = 1; i <= 23; i++)
        {
            saveData.LevelIsComplete.Add("Level" + i.ToString() + "isComplete", PlayerPrefs.GetInt("Level" + i.ToString() + "isComplete", 0));
            saveData.LevelStarNumber.Add("Level" + i.ToString(), PlayerPrefs.GetInt("Level" + i.ToString(), 0));

        }
        SkillClickEffect.instance.SkillSaveData(saveData);

        return saveData;

    }
    //加载数据
    void LoadData(SaveData saveData)
    {
        PlayerPrefs.SetInt("AllStar", saveData.Allstar);
        PlayerPrefs.SetInt("SkillCanUse", saveData.SkillCanUse);
        for (int i = 1; i <= 23; i++)
        {
            string key = "Level" + i.ToString() + "isComplete";
            string key1 = "Level" + i.ToString();

            // Indexing throws KeyNotFoundException if the file lacks a level key.
            PlayerPrefs.SetInt(key, saveData.LevelIsComplete[key]);
            PlayerPrefs.SetInt(key1, saveData.LevelStarNumber[key1]);
        }
        SkillClickEffect.instance.SkillLoadData(saveData);
    }
    void LoadZero()
    {

        PlayerPrefs.SetInt("AllStar", 0);
        PlayerPrefs.SetInt("SkillCanUse", 0);
        for (int i = 1; i <= 23; i++)
        {
            PlayerPrefs.SetInt("Level" + i.ToString() + "isComplete", 0);
            PlayerPrefs.SetInt("Level" + i.ToString(), 0);
        }
        SkillClickEffect.instance.ZeroLoadData();
    }

    //存档
    public void Save()
    {
        SaveData saveData = SaveDataFile();
        // Save and Load build the same path; slot 1 gives .../StreamingAssets/data1.json.
        string path = Application.dataPath + "/StreamingAssets/data" + Gobel.index.ToString() + ".json";
        string json = JsonMapper.ToJson(saveData);
        StreamWriter sw = new StreamWriter(path);
        sw.Write(json);
        sw.Close();
        // Slot summary in PlayerPrefs: the star count and a flag that the slot holds a save.
        PlayerPrefs.SetInt("Save" + Gobel.index.ToString() + "Star", nowStar);
        PlayerPrefs.SetInt("Save" + Gobel.index.ToString() + "IsSave", 1);

    }
    public void Load()
    {
        string path = Application.dataPath + "/StreamingAssets/data" + Gobel.index.ToString() + ".json";
        // Without a file, every tracked key is zeroed, so the slot starts a fresh game.
        if (File.Exists(path))
        {
            StreamReader sr = new StreamReader(path);
            string json = sr.ReadToEnd();
            sr.Close();
            SaveData saveData = JsonMapper.ToObject<SaveData>(json);
            LoadData(saveData);
        }
        else
        {
            LoadZero();
        }
    }
    //声音设置
    public void ChangeSound()
    {
        // The volume is stored first, then read back for both the camera's AudioSource and Sound.
        PlayerPrefs.SetFloat("Sound", soundSlider.value);
        Camera.main.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("Sound", 1);
        Sound.volume = PlayerPrefs.GetFloat("Sound", 1);
    }
    public void SoundSet()
    {
        Camera.main.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("Sound", 1);
        Sound.volume = PlayerPrefs.GetFloat("Sound", 1);
        soundSlider.value = PlayerPrefs.GetFloat("Sound", 1);
    }
}
