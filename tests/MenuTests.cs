/*
 * Checks the start menu: the save-slot chooser, loading a slot into the map, deleting a save, the
 * shared volume setting and quitting. Slot state comes from PlayerPrefs keys such as Save2IsSave
 * and Save2Star and from the slot file under StreamingAssets; tests write these directly or
 * through SaveFile and then press StartManager, MapManager and GameManager buttons through Do.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void TheSlotChooserShowsSavedStarsAndNewSlots()
    {
        // Slot 2 is marked as saved with 7 stars through PlayerPrefs alone, and the chooser's
        // summary for slot 2 reads these keys.
        PlayerPrefs.SetInt("Save2IsSave", 1);
        PlayerPrefs.SetInt("Save2Star", 7);
        string shown = Do("press StartManager StartManager.ClickStart", "show");
        Assert.False(Active("StartButton"));
        Assert.Contains("Choose/Choose2Size/Frame/Panel/Stars/Text: text \"7/69\"", shown);
        Assert.False(Active("Choose2NewSize"));
        // Slot 1 has no save, so it offers a new slot instead of a summary.
        Assert.True(Active("Choose1NewSize"));
        Assert.False(Active("Choose1Size"));
    }

    [Fact]
    public void ChoosingASlotGoesThroughLoadingToTheMapWithItsSaveOrZeroed()
    {
        SaveFile(1, 5, 3);
        Do("press StartManager StartManager.ClickStart", "press StartManager StartManager.GamePlay 1", "wait 1");
        Assert.True(Active("MapLoading"));
        // One second in, the map loading bar is between 0.3 and 0.7.
        Assert.InRange(Get<UnityEngine.UI.Slider>("Loading").value, 0.3f, 0.7f);
        Do("wait 1.5");
        Assert.Equal("5/69", Text("StarNumber"));
        Assert.True(Active("Level2"));
        Do("press MapManager MapManager.LoadStart", "wait 0.1");
        ToMap(2);
        Assert.Equal("0/69", Text("StarNumber"));
        Assert.False(Active("Level2"));
        // Slot 2 has no save, so its map starts from zero; the -1 default shows Level1 is written
        // as 0, not left unset.
        Assert.Equal(0, PlayerPrefs.GetInt("Level1", -1));
    }

    [Fact]
    public void DeletingASaveRemovesItsFileAndCancelKeepsIt()
    {
        SaveFile(1, 3, 3);
        PlayerPrefs.SetInt("Save1IsSave", 1);
        string file = data + "/StreamingAssets/data1.json";
        Do("press StartManager StartManager.ClickStart", "press StartManager StartManager.ClickDestroy 1");
        Assert.True(Active("Deter"));
        // Cancelling closes the confirmation and keeps the file.
        Do("press StartManager StartManager.CloseDeterUI");
        Assert.False(Active("Deter"));
        Assert.True(File.Exists(file));
        Do("press StartManager StartManager.ClickDestroy 1", "press StartManager StartManager.DestroySaveData");
        Assert.False(File.Exists(file));
        Assert.False(Active("Deter"));
        Assert.False(Active("Choose1Size"));
        Assert.True(Active("Choose1NewSize"));
        Assert.Equal(0, PlayerPrefs.GetInt("Save1IsSave"));
    }

    [Fact]
    public void TheVolumeSetsMusicAndEffectsEverywhereAndIsRemembered()
    {
        // The slider value is set directly, then ChangeSound applies it to the camera's and the
        // manager's audio.
        Do("press StartManager StartManager.ClickSetUp", "press SoundSlider Slider.set_value 0.4", "press StartManager StartManager.ChangeSound");
        Assert.Equal(0.4f, Get<AudioSource>("Main Camera").volume);
        Assert.Equal(0.4f, Get<AudioSource>("StartManager").volume);
        Do("press StartManager StartManager.CloseSetUp");
        Assert.False(Active("SetUp"));
        ToMap();
        // The 0.4 carries over to the map scene, and the map's slider opens at it.
        Assert.Equal(0.4f, Get<AudioSource>("Main Camera").volume);
        Assert.Equal(0.4f, Get<AudioSource>("MapManager").volume);
        Do("press MapManager MapManager.ClickSetMenu");
        Assert.Equal(0.4f, Get<UnityEngine.UI.Slider>("SoundSlider").value);
        Do("press SoundSlider Slider.set_value 0.2", "press MapManager MapManager.ChangeSound", "press MapManager MapManager.CloseUI SetUp");
        Assert.False(Active("BlackBg"));
        Assert.Equal(0.2f, Get<AudioSource>("Main Camera").volume);
        Assert.Equal(0.2f, Get<AudioSource>("MapManager").volume);
        Do("click 2 2", "press MapManager MapManager.LoadLevel", "wait 2.5");
        Assert.Equal(0.2f, Level.background.volume);
        Assert.Equal(0.2f, Level.Sound.volume);
        // In the level the volume is changed from the pause menu and stored in PlayerPrefs under
        // Sound.
        Do("press GameManager GameManager.ClickPause", "press SoundSlider Slider.set_value 0.7", "press GameManager GameManager.ChangeSound");
        Assert.Contains("Level1(Clone)/Main Camera: playing BattleMusic volume 0.7", Do("show"));
        Assert.Equal(0.7f, Level.Sound.volume);
        Assert.Equal(0.7f, PlayerPrefs.GetFloat("Sound"));
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        Do("press StartManager StartManager.QuitGame");
        Assert.True(Host.quit);
    }
}
