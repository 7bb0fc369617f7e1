/*
 * Runs the main menu: the save-slot chooser, the settings panel and the delete confirmation. It
 * writes the chosen slot to Gobel's static fields, which survive the load of the Loading scene.
 * Slot state comes from PlayerPrefs keys such as Save1IsSave and Save1Star. The volume is stored
 * under Sound, default 1, and is applied to both the camera's AudioSource and the click source.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
/// <summary>
/// 菜单UI
/// </summary>
public class StartManager : MonoBehaviour
{
    public GameObject chooseUI;
    public GameObject StartButton;
    public GameObject setUpUI;
    public GameObject DeterUI;

    private Animator animatorChoose;

    public AudioClip ClickUI;
    public AudioSource Sound;
    public Slider soundSlider;


    private void Start()
    {
        SoundSet();
        animatorChoose = chooseUI.GetComponent<Animator>();
    }

    /// <summary>
    /// 开始菜单
    /// </summary>
    public void ClickStart()
    {
        StartButton.SetActive(false);
        chooseUI.SetActive(true);
        // Saved slots are revealed before the chooser animation starts.
        IfSaveorDefind();
        ButtonClickEvent();
        animatorChoose.SetTrigger("Start");
    }
    /// <summary>
    /// 设置菜单
    /// </summary>
    public void ClickSetUp()
    {
        setUpUI.SetActive(true);
        ButtonClickEvent();
    }
    /// <summary>
    /// 关闭设置
    /// </summary>
    public void CloseSetUp()
    {
        setUpUI.SetActive(false);
        ButtonClickEvent();
    }
    /// <summary>
    /// 退出游戏
    /// </summary>
    public void QuitGame()
    {
        Application.Quit();
    }

    public void GamePlay(int index)
    {
        // Static fields keep these values across SceneManager.LoadScene.
        Gobel.isLoading = "Map";
        Gobel.index = index;
        ButtonClickEvent();
        SceneManager.LoadScene("Loading");

    }

    private void IfSaveorDefind()
    {
        // Slots 1 to 3. A slot whose IsSave flag is not 1 keeps whichever card the scene already
        // shows.
        for (int i = 1; i <= 3; i++)
        {
            if (PlayerPrefs.GetInt("Save" + i.ToString() + "IsSave", 0) == 1)
            {
                chooseUI.transform.Find("Choose" + i.ToString() + "Size").gameObject.SetActive(true);
                chooseUI.transform.Find("Choose" + i.ToString() + "NewSize").gameObject.SetActive(false);
                // Shows the slot's star count as n/69, using a fixed child path inside the saved
                // card that has to match the UI hierarchy.
                chooseUI.transform.Find("Choose" + i.ToString() + "Size").GetChild(0).GetChild(0).GetChild(1).Find("Text").gameObject.transform.GetComponent<Text>().text = (PlayerPrefs.GetInt("Save" + i.ToString() + "Star", 0)).ToString() + "/69";
            }
        }
    }
    /// <summary>
    /// 删除提示
    /// </summary>
    public void CloseDeterUI()
    {
        DeterUI.SetActive(false);
    }
    /// <summary>
    /// 删除存档
    /// </summary>
    public void DestroySaveData()
    {
        // The file name depends on Gobel.index, which ClickDestroy sets before the confirmation
        // dialog opens.
        string dataPath = Application.dataPath + "/StreamingAssets/data" + Gobel.index + ".json";
        string dataPathMeta = Application.dataPath + "/StreamingAssets/data" + Gobel.index + ".json.meta";
        if (System.IO.File.Exists(dataPath) || System.IO.File.Exists(dataPathMeta))
        {
            // File.Delete does not throw for a missing file, so the block also runs when only one
            // of the two files exists.
            System.IO.File.Delete(dataPath);
            System.IO.File.Delete(dataPathMeta);
            chooseUI.transform.Find("Choose" + Gobel.index + "Size").gameObject.SetActive(false);
            chooseUI.transform.Find("Choose" + Gobel.index + "NewSize").gameObject.SetActive(true);
            // Resets the slot's PlayerPrefs so that IfSaveorDefind treats the slot as new.
            PlayerPrefs.SetInt("Save" + Gobel.index.ToString() + "IsSave", 0);
            PlayerPrefs.SetInt("Save" + Gobel.index.ToString() + "Star", 0);
            DeterUI.SetActive(false);
        }
        else
        {
            DeterUI.SetActive(false);
        }

    }
    /// <summary>
    /// 点击删除
    /// </summary>
    public void ClickDestroy(int index)
    {
        Gobel.index = index;
        DeterUI.SetActive(true);
    }

    private void ButtonClickEvent()
    {
        Gobel.SoundPlay(Sound, ClickUI);
    }


    public void ChangeSound()
    {
        // Saves the slider value first, then reads it back so both audio sources get the stored
        // value.
        PlayerPrefs.SetFloat("Sound", soundSlider.value);
        Camera.main.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("Sound", 1);
        Sound.volume = PlayerPrefs.GetFloat("Sound", 1);
    }

    public void SoundSet()
    {
        // Without a saved value, the volume and the slider default to full (1).
        Camera.main.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("Sound", 1);
        Sound.volume = PlayerPrefs.GetFloat("Sound", 1);
        soundSlider.value = PlayerPrefs.GetFloat("Sound", 1);
    }
}
