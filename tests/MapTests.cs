/*
 * Checks the level map and the skill tree: how saved stars and finished levels are shown, how a
 * level is entered, and how learned skills change the arrow tower, footman and stone prefabs and
 * are saved and loaded per slot. Tests prepare a slot with SaveFile, open the map with ToMap,
 * drive it with Do and read back prefab data, labels, PlayerPrefs and the slot file through Saved.
 * The static helpers reach the prefab data through each tree's first effect object, and the tower
 * built after learning shows that built turrets carry the same bonuses.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : Play
{
    /// <summary>
    /// activeSelf is the child's own flag, so a part counts as shown even while a parent is hidden.
    /// </summary>
    static bool Shown(string marker, string part) => GameObject.Find(marker).transform.Find(part).gameObject.activeSelf;
    /// <summary>
    /// Each read walks from the JianTree skill manager to its first effect object's turret data.
    /// </summary>
    static TurretData Arrow => Get<SkillManager>("JianTree").effectGameObjects[0].GetComponent<Turret>().property;
    static DownStone Stone => Get<SkillManager>("StoneDownTree").effectGameObjects[0].GetComponent<DownStone>();
    /// <summary>
    /// The footman is reached through the barracks' solderPrafabs prefab.
    /// </summary>
    static Role Footman => Get<SkillManager>("BinTree").effectGameObjects[0].GetComponent<Turret>().solderPrafabs.GetComponent<Solider>().property;

    [Fact]
    public void TheMapShowsTheStarsAndRevealsAJustWonLevelOneByOne()
    {
        // SaveFile takes the slot, the star total that also gives the skill points, and level 1's
        // rating; the trailing 1 leaves level 1 waiting for its reveal.
        SaveFile(1, 2, 2, 1);
        ToMap();
        Assert.Equal("2/69", Text("StarNumber"));
        Assert.True(Shown("Level1", "Star1"));
        Assert.False(Shown("Level1", "Star2"));
        // The reveal runs on a timer: star 2 after 1 s, the road dots by 4 s, the level 2 marker
        // at 5 s, after which level 1 is stored as complete with 2.
        Do("wait 1");
        Assert.True(Shown("Level1", "Star2"));
        Assert.False(Shown("Level1", "Star3"));
        Assert.False(Shown("Road1", "Dot1"));
        Do("wait 3");
        Assert.True(Shown("Road1", "Dot3"));
        Assert.False(Active("Level2"));
        Do("wait 1");
        Assert.True(Active("Level2"));
        Assert.Equal(2, PlayerPrefs.GetInt("Level1isComplete"));
    }

    [Fact]
    public void ALevelMarkerOpensItsPanelAndClosingBlackensTheStars()
    {
        SaveFile(1, 2, 2);
        ToMap();
        // (2, 2) opens level 1's panel; with a two-star rating the third star and the hero badge
        // are black.
        string shown = Do("click 2 2", "show");
        Assert.Contains("CheckPointUI/Map/Picture: image Level1Map", shown);
        Assert.Contains("CheckPointUI/Star/Star2: image Star2 RGBA(1, 1, 1, 1)", shown);
        Assert.Contains("CheckPointUI/Star/Star3: image Star3 RGBA(0, 0, 0, 1)", shown);
        Assert.Contains("CheckPointUI/Star/Hero: image Hero RGBA(0, 0, 0, 1)", shown);
        Assert.Contains("CheckPointUI/Title/Text: text \"1.Green Valley\"", shown);
        Assert.Contains("CheckPointUI/Content/Body/Text: text \"Three waves of goblins come down the valley road.\"", shown);
        // Closing turns the panel's star images back to black, checked on one star reached through
        // BlackBg's third child.
        Do("press MapManager MapManager.CloseUI CheckPointUI");
        Assert.False(Active("BlackBg"));
        Assert.Equal(Color.black, MapManager.instance.BlackBg.transform.GetChild(2).Find("Star").GetChild(1).GetComponent<Image>().color);
    }

    [Fact]
    public void StartingALevelGoesThroughLoadingToThatLevel()
    {
        SaveFile(1, 3, 3);
        ToMap();
        // (9, 4) picks the level 2 marker, and the level loading screen replaces the map's within
        // a second.
        Do("click 9 4", "press MapManager MapManager.LoadLevel", "wait 1");
        Assert.True(Active("LevelLoading"));
        Assert.False(Active("MapLoading"));
        Do("wait 1.5");
        Assert.True(Active("Level2(Clone)"));
        Assert.Equal(4, Level.levelNumber);
    }

    [Fact]
    public void BackToTheStartMenuSavesTheSlot()
    {
        SaveFile(1, 4, 3);
        ToMap();
        Do("press MapManager MapManager.ClickSkill", "press JianTree SkillManager.IncreaseAttack 0", "press MapManager MapManager.LoadStart", "wait 0.1");
        var save = Saved(1);
        Assert.Equal(4, save.Allstar);
        // Four points from SaveFile less the one spent on the first arrow skill leave 3, and that
        // skill stores 2 attack in the tree's totals.
        Assert.Equal(3, save.SkillCanUse);
        Assert.Equal(3, save.LevelStarNumber["Level1"]);
        Assert.Equal(2, save.LevelIsComplete["Level1isComplete"]);
        Assert.Equal(2, save.TypeProperty["JianTreeProperty"].Attack);
        Assert.Equal(1, save.SkillUse["Jian 1"]);
        Assert.Contains("Choose1Size/Frame/Panel/Stars/Text: text \"4/69\"", Do("press StartManager StartManager.ClickStart", "show"));
    }

    [Fact]
    public void TheSkillTreeOpensWithThePointsToSpend()
    {
        SaveFile(1, 5);
        ToMap();
        Do("press MapManager MapManager.ClickSkill");
        Assert.True(Active("SkillTree"));
        // The points shown equal SaveFile's star total.
        Assert.Equal("5", Text("Points"));
    }

    [Fact]
    public void LearnedSkillsReachThePrefabsAndChargePointsOnce()
    {
        SaveFile(1, 20);
        ToMap();
        Do("press MapManager MapManager.ClickSkill");
        float damage = Arrow.damage, rate = Arrow.Ratetime, hp = Footman.HP, stone = Stone.damage;
        int cost = Arrow.nowCost, upgrade = Arrow.UpgradeCosts[0];
        // Pressing the first arrow node twice adds 2 damage and costs a point only once, 20 to 19.
        Do("press JianTree SkillManager.IncreaseAttack 0", "press JianTree SkillManager.IncreaseAttack 0");
        Assert.Equal(damage + 2, Arrow.damage);
        Assert.Equal("19", Text("Points"));
        Assert.Equal(0.2f, Get<Slider>("Bar").value, 3);
        Do("press JianTree SkillManager.SubRateTime 1", "press JianTree SkillManager.SubRateTime 1", "press JianTree SkillManager.SubRateTime 1");
        Assert.Equal(rate - 0.1f, Arrow.Ratetime, 4);
        Assert.Equal("18", Text("Points"));
        Do("press JianTree SkillManager.Submoney 2");
        // The cost skill takes 5 off both the build price and the first upgrade price.
        Assert.Equal(cost - 5, Arrow.nowCost);
        Assert.Equal(upgrade - 5, Arrow.UpgradeCosts[0]);
        Do("press BinTree SkillManager.IncreateHp 0", "press BinTree SkillManager.IncreateArmor 1", "press BinTree SkillManager.IncreateArmor 1",
            "press BinTree SkillManager.IncreaseAttack 2", "press BinTree SkillManager.IncreateSpell 3");
        Assert.Equal(hp + 20, Footman.HP);
        Assert.Equal(2, Footman.armor);
        Assert.Equal(1, Footman.spells);
        Do("press StoneDownTree SkillManager.IncreaseAttack 0");
        Assert.Equal(stone + 2, Stone.damage);
        // In level 1 the built tower carries the extra damage and costs 5 less: at a price of 70,
        // 250 - 65 = 185 remains.
        Do("press MapManager MapManager.CloseUI SkillTree", "click 2 2", "press MapManager MapManager.LoadLevel", "wait 2.5");
        Build(1, "Jian");
        Assert.Equal(damage + 2, GameObject.Find("Arrow Tower 1(Clone)").GetComponent<Turret>().property.damage);
        Assert.Equal(250 - cost + 5, Level.money);
    }

    [Fact]
    public void ResettingTheSkillsRefundsThePointsAndTakesTheBonusesOff()
    {
        SaveFile(1, 6);
        ToMap();
        Do("press MapManager MapManager.ClickSkill");
        float damage = Arrow.damage, hp = Footman.HP;
        Do("press JianTree SkillManager.IncreaseAttack 0", "press BinTree SkillManager.IncreateHp 0", "press MapManager MapManager.LoadStart", "wait 0.1");
        ToMap();
        // After the slot is reloaded, resetting shows the first node's cost badge again.
        Assert.Contains("JianTree/JianSkill0/Badge/Text: text \"1\"", Do("press MapManager MapManager.ClickSkill", "press SkillClickEffect SkillClickEffect.ResetEffect", "wait 0.02", "show"));
        // All six points come back, and both bonuses and the bar return to their unlearned values;
        // the node can then be learned again.
        Assert.Equal("6", Text("Points"));
        Assert.Equal(6, PlayerPrefs.GetInt("SkillCanUse"));
        Assert.Equal(damage, Arrow.damage);
        Assert.Equal(hp, Footman.HP);
        Assert.Equal(0, Get<Slider>("Bar").value);
        Do("press JianTree SkillManager.IncreaseAttack 0");
        Assert.Equal(damage + 2, Arrow.damage);
    }

    [Fact]
    public void ASkillNodeShowsItsCostUntilLearnedAndItsHintWhilePointedAt()
    {
        SaveFile(1, 3);
        ToMap();
        Assert.Contains("JianTree/JianSkill0/Badge/Text: text \"1\"", Do("press MapManager MapManager.ClickSkill", "wait 0.02", "show"));
        Do("press JianTree SkillManager.IncreaseAttack 0");
        // Learning a node hides its cost badge and shows the next node's.
        Assert.False(Shown("JianSkill0", "Badge"));
        Assert.True(Shown("JianSkill1", "Badge"));
        Do("press JianSkill1 Skill.OnPointerEnter");
        Assert.Equal("Jian 2", Text("Name"));
        Assert.Equal("0.05 s less between shots", Text("Description"));
        Do("press JianSkill1 Skill.OnPointerExit");
        Assert.False(Active("Hint"));
    }

    [Fact]
    public void ASkillNeedsTheOneBeforeAndEnoughPoints()
    {
        SaveFile(1, 1);
        ToMap();
        Do("press MapManager MapManager.ClickSkill");
        float damage = Arrow.damage;
        // Node 3 cannot be learned before the nodes ahead of it, so damage does not change.
        Do("press JianTree SkillManager.IncreaseAttack 3");
        Assert.Equal(damage, Arrow.damage);
        Do("press JianTree SkillManager.IncreaseAttack 0", "press JianTree SkillManager.SubRateTime 1");
        Assert.Equal(damage + 2, Arrow.damage);
        // The single point went to node 0, so node 1 is refused for lack of points and its key
        // stays 0.
        Assert.Equal(0, PlayerPrefs.GetInt("Jian 2"));
        Assert.Equal("0", Text("Points"));
    }

    [Fact]
    public void SkillCompletionIsSavedLoadedAndClearedPerSlot()
    {
        SaveFile(1, 3);
        ToMap();
        Do("press MapManager MapManager.ClickSkill", "press JianTree SkillManager.IncreaseAttack 0", "press MapManager MapManager.LoadStart", "wait 0.1");
        Assert.Equal(1, Saved(1).SkillIsComplete["Jian0"]);
        ToMap(2);
        // Loading slot 2 clears the flag slot 1 had set, and loading slot 1 again restores it.
        Assert.Equal(0, PlayerPrefs.GetInt("Jian0"));
        Do("press MapManager MapManager.LoadStart", "wait 0.1");
        ToMap(1);
        Assert.Equal(1, PlayerPrefs.GetInt("Jian0"));
    }

    [Fact]
    public void EveryTotalIsSavedAndLoadedBackOntoThePrefabs()
    {
        SaveFile(1, 20);
        ToMap();
        Do("press MapManager MapManager.ClickSkill");
        // The prefab data are captured before learning so they can be read after the slot is left.
        TurretData arrow = Arrow;
        Role footman = Footman;
        float damage = Arrow.damage, rate = Arrow.Ratetime, hp = Footman.HP;
        int cost = Arrow.nowCost;
        Do("press JianTree SkillManager.IncreaseAttack 0", "press JianTree SkillManager.SubRateTime 1", "press JianTree SkillManager.Submoney 2",
            "press BinTree SkillManager.IncreateHp 0", "press BinTree SkillManager.IncreateArmor 1", "press BinTree SkillManager.IncreaseAttack 2", "press BinTree SkillManager.IncreateSpell 3",
            "press MapManager MapManager.LoadStart", "wait 0.1");
        // Leaving the map takes the bonuses off the prefabs while the totals stay in the slot
        // file.
        Assert.Equal(damage, arrow.damage);
        Assert.Equal(hp, footman.HP);
        var totals = Saved(1).TypeProperty;
        Assert.Equal(-5, totals["JianTreeProperty"].Money);
        Assert.Equal(-0.05, totals["JianTreeProperty"].RateTime, 4);
        Assert.Equal(1, totals["BinTreeProperty"].Spell);
        ToMap(1);
        Do("press MapManager MapManager.ClickSkill");
        // Loading slot 1 again puts every total back on the prefabs; ten of the twenty points
        // remain.
        Assert.Equal(damage + 2, Arrow.damage);
        Assert.Equal(rate - 0.05f, Arrow.Ratetime, 4);
        Assert.Equal(cost - 5, Arrow.nowCost);
        Assert.Equal(hp + 20, Footman.HP);
        Assert.Equal(1, Footman.armor);
        Assert.Equal(1, Footman.spells);
        Assert.Equal(2, PlayerPrefs.GetInt("BinTreeAttack"));
        Assert.Equal(10, PlayerPrefs.GetInt("SkillCanUse"));
    }
}
