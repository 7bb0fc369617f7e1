/*
 * Plays a tower-defence level through the Play base and checks the scene that results: the life,
 * money and wave labels, the enemy route, building, upgrading and selling turrets, barracks
 * soldiers, the summon and stone powers, pause, and the victory and defeat screens. Each test
 * enters a level with ToLevel, scripts clicks, button presses and waits with Do, then reads scene
 * objects, the static Level fields and PlayerPrefs. Until polls a condition up to a limit, and
 * Host.Frame steps single frames where a test must see every frame. Some tests shorten
 * BulidManager.instance.jianTurrets to control which upgrades exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : Play
{
    /// <summary>
    /// The order follows All, so the tests treat index 0 as the goblin to follow.
    /// </summary>
    static Enemy[] Goblins() => All("Goblin(Clone)").Select(g => g.GetComponent<Enemy>()).ToArray();
    /// <summary>
    /// Any object with the Summon prefix but no Solider component is dropped by the null filter, so
    /// only summoned units are counted.
    /// </summary>
    static Solider[] Summons() => Host.Objects().Where(g => g.name.StartsWith("Summon")).Select(g => g.GetComponent<Solider>()).Where(s => s != null).ToArray();
    /// <summary>
    /// The Vector3 is narrowed to a Vector2, so depth is ignored; the distance must fall within 0
    /// to within, 0.15 units by default.
    /// </summary>
    static void Near(Vector2 expected, Vector3 actual, float within = 0.15f) => Assert.InRange(Vector2.Distance(expected, actual), 0, within);
    /// <summary>
    /// The null-conditional skips root objects, whose parent is null, instead of throwing.
    /// </summary>
    static int StarsShown() => Host.Objects().Count(g => g.transform.parent?.name == "Stars");
    /// <summary>
    /// Pressing the enemy icon sends the waves and hides the icon, as the first wave test checks.
    /// </summary>
    void Start() => Do("press GameManager GameManager.ClickEnemyIcon");

    [Fact]
    public void ALevelStartsWithTwentyLivesItsMoneyAndNoWave()
    {
        ToLevel(1);
        // Text reads the labels, so these checks pin what the player sees: level 1 opens with 20
        // lives, 250 money and none of its three waves sent.
        Assert.Equal("20", Text("Hp"));
        Assert.Equal("250", Text("Money"));
        Assert.Equal("0/3", Text("Wave"));
    }

    [Fact]
    public void TheWavesWalkTheRouteEachLeakCostsALifeAndTheCounterMovesOn()
    {
        ToLevel(1);
        Start();
        Do("wait 0.1");
        Assert.False(Active("EnemyIcon"));
        // Single fails unless exactly one goblin exists 0.1 s in, and that goblin must stand near
        // its spawn at (-0.9, 4).
        var first = Goblins().Single();
        Near(new Vector2(-0.9f, 4), first.transform.position);
        Do("wait 7");
        // After 7 s the same goblin is near (4, 2) on the route, with a wider 0.3 tolerance.
        Near(new Vector2(4, 2), first.transform.position, 0.3f);
        Do("wait 8");
        Assert.Equal("1/3", Text("Wave"));
        // The leak is awaited on Level.nowHp rather than a fixed wait; the leaked goblin is only
        // deactivated, so the reference held since spawn can still be read.
        Until(() => Level.nowHp < 20, 10);
        Assert.Equal("19", Text("Hp"));
        Assert.False(first.gameObject.activeSelf);
    }

    [Fact]
    public void BuildingShowsThePricesAndPaysAndTooLittleMoneyWarns()
    {
        ToLevel(1);
        // (2, 2.5) selects the first spot, and show returns the text dump the checks search; the
        // four build prices are 70, 100, 90 and 80.
        string shown = Do("click 2 2.5", "show");
        foreach (var price in new[] { "JianPrice: text \"70\"", "PaoPrice: text \"100\"", "MagicPrice: text \"90\"", "BinPrice: text \"80\"" })
            Assert.Contains("BuildTurret/" + price, shown);
        // The chosen spot is dimmed to alpha 0.8 while the build panel is open, and the last check
        // sees it back at 1.
        Assert.Contains("Spot1: sprite Spot1 RGBA(255, 255, 255, 0.8)", shown);
        Do("press UICreateTurret UICreateTurret.CreateJian", "wait 0.5");
        Assert.False(Active("BuildTurret"));
        Near(new Vector2(2, 2.86f), Get<Transform>("Arrow Tower 1(Clone)").position, 0.01f);
        // The arrow tower costs 70: 250 - 70 = 180.
        Assert.Equal("180", Text("Money"));
        Build(2, "Pao");
        Build(3, "Magic");
        // The cannon takes 100, leaving 80, below the mage tower's 90, so that purchase is
        // refused: money stays 80, the Money animator plays Warn, Spot3 stays empty and no mage
        // tower appears.
        Assert.Equal(80, Level.money);
        Assert.True(Get<Animator>("Money").GetCurrentAnimatorStateInfo(0).IsName("Warn"));
        Assert.True(Get<CreateTurret>("Spot3").isNull);
        Assert.False(Active("Mage Tower 1(Clone)"));
        Assert.Contains("Spot1: sprite Spot1 RGBA(255, 255, 255, 1)", Do("show"));
    }

    [Fact]
    public void UpgradingGoesToLevelThreeThenABranchThatShowsItsSkills()
    {
        ToLevel(2);
        Build(1, "Jian");
        string spot = "click " + SpotAt(1);
        string shown = Do(spot, "show");
        Assert.Contains("UpgradeTurret/UpgradePrice: text \"100\"", shown);
        // Selecting a tower shows its attack range, and UpgradeForbidden stays hidden while the
        // next prefab exists and its price can be paid.
        Assert.True(Active("AttackRange"));
        Assert.False(Active("UpgradeForbidden"));
        // The spot is clicked again between the two upgrade presses, taking the tower from level 1
        // through 2 to 3.
        Do("press UICreateTurret UICreateTurret.UpgradeTurret", "wait 0.02", spot, "press UICreateTurret UICreateTurret.UpgradeTurret", "wait 0.02");
        Assert.True(Active("Arrow Tower 3(Clone)"));
        Assert.False(Active("Arrow Tower 2(Clone)"));
        var line = BulidManager.instance.jianTurrets;
        // With only four entries the second branch has no prefab; money is 600 - 70 - 100 - 140 =
        // 290, enough for both 180 and 200, so Choose2Forbidden comes from the missing prefab, not
        // the price.
        BulidManager.instance.jianTurrets = line.Take(4).ToArray();
        shown = Do(spot, "show");
        Assert.Contains("Level3Turret/choose1: image Arrow Tower 4A Icon", shown);
        Assert.Contains("Level3Turret/choose2: image Arrow Tower 4B Icon", shown);
        Assert.Contains("Level3Turret/Choose1Price: text \"180\"", shown);
        Assert.Contains("Level3Turret/Choose2Price: text \"200\"", shown);
        Assert.False(Active("Choose1Forbidden"));
        Assert.True(Active("Choose2Forbidden"));
        // The spot is clicked again before show, so the dump holds the skill panel of the new 4A
        // tower.
        shown = Do("press UICreateTurret UICreateTurret.Level3OneTurret", "wait 0.02", spot, "show");
        Assert.True(Active("Arrow Tower 4A(Clone)"));
        for (int i = 1; i <= 3; i++) Assert.Contains("SkillTurret/Skill" + i + ": image Arrow Tower 4ASkill" + i, shown);
        // 600 - 70 - 100 - 140 - 180 = 110: building, two upgrades and branch A from level 2's
        // starting 600.
        Assert.Equal(600 - 70 - 100 - 140 - 180, Level.money);
    }

    [Fact]
    public void AnUpgradeNeedsItsPriceAndANextPrefabAndTheSecondBranchShowsTwoSkills()
    {
        ToLevel(2);
        Build(1, "Jian");
        string spot = "click " + SpotAt(1);
        var line = BulidManager.instance.jianTurrets;
        // Two entries leave a level 2 prefab but no level 3 one, so the upgrade is open at level 1
        // and forbidden at level 2.
        BulidManager.instance.jianTurrets = line.Take(2).ToArray();
        Do(spot);
        Assert.False(Active("UpgradeForbidden"));
        Do("press UICreateTurret UICreateTurret.UpgradeTurret", "wait 0.02", spot);
        Assert.True(Active("UpgradeForbidden"));
        // With the full line back, the same tower goes on to level 3 for 140, then branch B for
        // 200.
        BulidManager.instance.jianTurrets = line;
        string shown = Do("press UICreateTurret UICreateTurret.UpgradeTurret", "wait 0.02", spot, "press UICreateTurret UICreateTurret.Level4TwoUpgradeTurret", "wait 0.02", spot, "show");
        Assert.True(Active("Arrow Tower 4B(Clone)"));
        Assert.Contains("SkillTurret/Skill2: image Arrow Tower 4BSkill2", shown);
        Assert.False(Active("Skill3"));
        Build(2, "Magic");
        // 600 - 70 - 100 - 140 - 200 - 90 = 0, so the mage tower takes the last coin and its
        // upgrade must be refused.
        Assert.Equal(0, Level.money);
        Do("click " + SpotAt(2), "press UICreateTurret UICreateTurret.UpgradeTurret", "wait 0.02");
        Assert.True(Active("Mage Tower 1(Clone)"));
        // The refused upgrade leaves the mage tower at level 1 with the money warning playing.
        Assert.Equal(1, Get<CreateTurret>("Spot2").TurretLevel);
        Assert.True(Get<Animator>("Money").GetCurrentAnimatorStateInfo(0).IsName("Warn"));
    }

    [Fact]
    public void SellingEmptiesTheSpotAndSendsTheSoldiersBack()
    {
        ToLevel(1);
        Build(2, "Bin");
        Do("wait 1");
        // The barracks has its three footmen out within a second.
        Assert.Equal(3, All("Footman 1(Clone)").Length);
        Do("click " + SpotAt(2), "press BulidManager BulidManager.DestroyTurret", "wait 0.02");
        var spot = Get<CreateTurret>("Spot2");
        // The sold spot is free and back at level 0; the barracks, the upgrade panel and every
        // footman are gone, and a new tower can be built there at once.
        Assert.True(spot.isNull);
        Assert.Equal(0, spot.TurretLevel);
        Assert.False(Active("Barracks 1(Clone)"));
        Assert.False(Active("UpgradeTurret"));
        Assert.Empty(All("Footman 1(Clone)"));
        Build(2, "Jian");
        Assert.True(Active("Arrow Tower 1(Clone)"));
    }

    [Fact]
    public void ClickingATowerABarracksOrAUnitShowsItsDetails()
    {
        ToLevel(1);
        Build(1, "Jian");
        Build(2, "Bin");
        string shown = Do("click 2 2.5", "show");
        Assert.Contains("TurretInform/Name: text \"Arrow Tower 1\"", shown);
        Assert.Contains("TurretInform/attackN/Text: text \"8-16\"", shown);
        Assert.Contains("TurretInform/attackSpeed/Text: text \"较快\"", shown);
        // (6, 2.5) selects the barracks on spot 2, and its panel replaces the tower panel.
        shown = Do("click 6 2.5", "show");
        Assert.False(Active("TurretInform"));
        Assert.Contains("BarracksInform/Name: text \"Barracks 1\"", shown);
        Assert.Contains("BarracksInform/SolderHP/Text: text \"50\"", shown);
        Assert.Contains("BarracksInform/attackN/Text: text \"3-11\"", shown);
        Start();
        Do("wait 1");
        var goblin = Goblins()[0];
        // Invariant formatting writes the goblin's coordinates with a dot as decimal separator
        // whatever the culture.
        shown = Do(FormattableString.Invariant($"click {goblin.transform.position.x} {goblin.transform.position.y}"), "show");
        Assert.Contains("PeopleInform/Name: text \"Goblin\"", shown);
        // The health label shows current health over the goblin's full 60.
        Assert.Contains("PeopleInform/HpSilder/Text: text \"" + goblin.nowHp + "/60\"", shown);
        Assert.Contains("PeopleInform/attackN/Text: text \"6-10\"", shown);
        var footman = All("Footman 1(Clone)")[0].transform.position;
        Assert.Contains("PeopleInform/Name: text \"Footman 1\"", Do(FormattableString.Invariant($"click {footman.x} {footman.y}"), "show"));
    }

    /// <summary>Waits for a shot of that kind and checks that it took its damage off its target.</summary>
    void Hits(string bullet)
    {
        Until(() => Active(bullet), 30);
        var shot = Get<Bullet>(bullet);
        var target = shot.target.GetComponent<Enemy>();
        float hp = target.nowHp;
        Until(() => !shot.gameObject.activeSelf, 3);
        // The damage is cast to int before subtracting, so a shot of 12.7 takes off 12.
        Assert.Equal(hp - (int)shot.damage, target.nowHp);
    }

    [Fact]
    public void ArrowsAndMagicHitTheirTargetAndAKillPaysItsReward()
    {
        ToLevel(1);
        Build(1, "Jian");
        Build(3, "Magic");
        Start();
        Hits("Jian(Clone)");
        var first = Goblins()[0];
        // The reward is measured from the money just before the first goblin dies; it must rise by
        // exactly 10.
        int money = Level.money;
        Until(() => first.isDie, 20);
        Assert.Equal(money + 10, Level.money);
        Hits("Magic(Clone)");
    }

    [Fact]
    public void ACannonShellHurtsTheEnemiesNearItAndExplodes()
    {
        ToLevel(2);
        Build(1, "Pao");
        Start();
        Until(() => Active("Pao1(Clone)"), 20);
        var shell = Get<Bullet>("Pao1(Clone)");
        Until(() => !shell.gameObject.activeSelf, 5);
        Assert.True(Active("ShellExplosion(Clone)"));
        // At least two goblins below their full 60 health shows the shell hurt more than a single
        // target.
        Assert.True(Goblins().Count(g => g.nowHp < 60) >= 2);
        Do("wait 1.1");
        Assert.False(Active("ShellExplosion(Clone)"));
    }

    [Fact]
    public void ATowerNeverShootsAtADyingEnemy()
    {
        ToLevel(1);
        Build(1, "Jian");
        Start();
        var flying = new HashSet<GameObject>();
        int atTheDying = 0, dead = 0;
        // A shot is counted only in the first frame it appears, by comparing with the previous
        // frame's set, so arrows already flying when their target dies are not counted.
        for (int i = 0; i < 15 / Host.Step; i++)
        {
            Host.Frame();
            var now = All("Jian(Clone)").ToHashSet();
            atTheDying += now.Count(b => !flying.Contains(b) && b.GetComponent<Bullet>().target.GetComponent<Enemy>().isDie);
            flying = now;
            // dead keeps the most dying goblins seen in any frame, so the final check fails if
            // none ever died and the zero would prove nothing.
            dead = System.Math.Max(dead, Goblins().Count(g => g.isDie));
        }
        Assert.True(dead > 0);
        Assert.Equal(0, atTheDying);
    }

    [Fact]
    public void ABarracksSendsThreeSoldiersThatBlockAndFightAndComeBackWhenFallen()
    {
        ToLevel(1);
        Build(2, "Bin");
        Do("wait 3");
        var camp = Get<Turret>("Barracks 1(Clone)");
        // The three soldiers stand at (6, 1) and half a unit either side of it, 0.4 lower.
        Near(new Vector2(6, 1), camp.Solders[0].transform.position);
        Near(new Vector2(6.5f, 0.6f), camp.Solders[1].transform.position);
        Near(new Vector2(5.5f, 0.6f), camp.Solders[2].transform.position);
        Start();
        // A goblin that has stopped without dying is one a soldier is holding.
        Until(() => Goblins().Any(g => !g.isMove && !g.isDie), 15);
        var blocked = Goblins().First(g => !g.isMove && !g.isDie);
        Until(() => blocked.nowHp < 60, 3);
        // Half a second after a blow every goblin falls; a goblin strikes every second and is
        // pooled a second after it falls, so a fallen one would strike once more in between.
        Do("wait 0.5");
        // 60 damage is a goblin's full health, so every goblin falls at once.
        foreach (var goblin in Goblins()) goblin.TakeDamage(60);
        float hp = camp.Solders.Sum(s => s.GetComponent<Solider>().nowHp);
        Do("wait 0.9");
        Assert.Equal(hp, camp.Solders.Sum(s => s.GetComponent<Solider>().nowHp));
        Until(() => camp.Solders.Any(s => s.GetComponent<Solider>().isDie), 60);
        // After a soldier falls, all three must be back, active and alive, within 12 s.
        Until(() => camp.Solders.All(s => s.activeSelf && !s.GetComponent<Solider>().isDie), 12);
        // Likewise soldiers that fall half a second after a soldier's blow strike no more.
        float wounds = Goblins().Sum(g => 60 - g.nowHp);
        Until(() => Goblins().Sum(g => 60 - g.nowHp) > wounds, 30);
        Do("wait 0.5");
        var goblinHp = Goblins().Where(g => !g.isDie).ToDictionary(g => g, g => g.nowHp);
        // 100 damage is above the 50 health the barracks panel shows, so every soldier falls; the
        // goblins alive before must keep their health.
        foreach (var soldier in camp.Solders) soldier.GetComponent<Solider>().TakeDamage(100);
        Do("wait 0.9");
        Assert.All(goblinHp, g => Assert.Equal(g.Value, g.Key.nowHp));
    }

    [Fact]
    public void TheRallyPointMovesToTheRoadWhereClicked()
    {
        ToLevel(1);
        Build(2, "Bin");
        // After selecting the barracks, ClickItem and a click at (7, 3) bring up the SummonShadow
        // marker; the click at (8, 1) then places the rally point and hides the marker.
        Do("wait 3", "click " + SpotAt(2), "press GameManager GameManager.ClickItem", "click 7 3");
        Assert.True(Active("SummonShadow(Clone)"));
        Do("click 8 1", "wait 3");
        Assert.False(Active("SummonShadow(Clone)"));
        Near(new Vector2(8, 1), Get<Turret>("Barracks 1(Clone)").Solders[0].transform.position);
    }

    [Fact]
    public void TheSummonCallsTwoUnitsWhereClickedThatLeaveAfterTwentySeconds()
    {
        ToLevel(1);
        Do("press GameManager GameManager.ClickSummon", "click 4 2");
        var units = Summons();
        Assert.Equal(2, units.Length);
        // The rightmost unit stands at (4.3, 2.075), 0.3 right of and 0.075 above the click.
        Near(new Vector2(4.3f, 2.075f), units.Select(u => u.transform.position).OrderByDescending(p => p.x).First(), 0.01f);
        Do("wait 5");
        // Precision 1 rounds both values to one decimal, so 5 s after the call the summon slider
        // reads about 0.5.
        Assert.Equal(0.5f, Level.summonSlider.value, 1);
        // Pressing the summon button again before it is ready brings up no placement marker.
        Do("press GameManager GameManager.ClickSummon");
        Assert.False(Active("SummonShadow(Clone)"));
        // 21 s after the call both units are gone.
        Do("wait 16");
        Assert.Empty(Summons());
    }

    [Fact]
    public void ASummonDrawnAgainFromThePoolLeavesToo()
    {
        ToLevel(1);
        // The first pair has left after 22 s, so the second call reuses pooled units, which must
        // also leave within the next 22 s.
        Do("press GameManager GameManager.ClickSummon", "click 4 2", "wait 22", "press GameManager GameManager.ClickSummon", "click 4 2");
        Assert.Equal(2, Summons().Length);
        Do("wait 22");
        Assert.Empty(Summons());
    }

    [Fact]
    public void StonesFallWhereClickedAndHurtTheEnemiesUnderThem()
    {
        ToLevel(1);
        Start();
        Do("wait 3");
        Do("press GameManager GameManager.ClickStone", "click 3.5 4");
        var falling = new Dictionary<GameObject, float>();
        int landed = 0;
        bool hurt = false;
        for (int i = 0; i < 3 / Host.Step; i++)
        {
            Host.Frame();
            var now = All("Stone(Clone)").ToDictionary(s => s, s => s.transform.position.y);
            // A stone counts as landed when it vanishes or its height rises between two frames.
            landed += falling.Count(s => !now.ContainsKey(s.Key) || now[s.Key] > s.Value);
            falling = now;
            hurt |= Goblins().Any(g => g.nowHp < 60);
        }
        // Between five and eight stones must land within the 3 s window.
        Assert.InRange(landed, 5, 8);
        Assert.True(hurt);
        Assert.Equal(0.9f, Level.downstoneSlider.value, 1);
    }

    [Fact]
    public void PauseHoldsTheGameAndResumeGoesOn()
    {
        ToLevel(1);
        Start();
        Do("wait 2");
        var goblin = Goblins()[0].transform;
        float x = goblin.position.x;
        Do("press GameManager GameManager.ClickPause", "wait 2");
        Assert.True(Active("Pause"));
        // While paused the goblin's x does not change over 2 s; after resuming it gains more than
        // 0.9 within 1 s.
        Assert.Equal(x, goblin.position.x);
        Do("press GameManager GameManager.HealAni", "wait 1");
        Assert.False(Active("Pause"));
        Assert.True(goblin.position.x > x + 0.9f);
    }

    [Fact]
    public void AVictoryShowsStarsByTheLivesLeftAndBackOnTheMapTheLevelIsWon()
    {
        ToLevel(1);
        Build(1, "Jian");
        Build(2, "Jian");
        Do("click 0 0");
        Start();
        Until(() => Active("Victory"), 90);
        Do("wait 2");
        // Lives left set the rating: 18 or more give 3 stars, 10 to 17 give 2, fewer give 1; 12
        // lives, for example, give 2.
        int stars = Level.nowHp >= 18 ? 3 : Level.nowHp >= 10 ? 2 : 1;
        Assert.Equal(stars, StarsShown());
        Assert.Equal(stars, PlayerPrefs.GetInt("Level1"));
        Assert.Equal(stars, PlayerPrefs.GetInt("AllStar"));
        Assert.Equal(stars, PlayerPrefs.GetInt("SkillCanUse"));
        Do("press GameManager GameManager.BackMap", "wait 0.1");
        Assert.Equal(stars + "/69", Text("StarNumber"));
        // Back on the map the level reads as complete with flag 2 and shows its first star.
        Assert.Equal(2, PlayerPrefs.GetInt("Level1isComplete"));
        Assert.True(GameObject.Find("Level1").transform.Find("Star1").gameObject.activeSelf);
    }

    [Fact]
    public void ADefeatShowsItsPanelAndPlayingAgainRestartsTheLevel()
    {
        ToLevel(1);
        Start();
        // No towers are built, so the goblins leak until the lives reach 0.
        Until(() => Active("Defeat"), 80);
        Assert.False(Active("Victory"));
        Assert.Equal("0", Text("Hp"));
        // Again restarts the level with 20 lives, wave 0/3, the enemy icon back, no goblins and no
        // completion stored.
        Do("press GameManager GameManager.Again", "wait 0.1");
        Assert.Equal("20", Text("Hp"));
        Assert.Equal("0/3", Text("Wave"));
        Assert.True(Active("EnemyIcon"));
        Assert.Empty(Goblins());
        Assert.Equal(0, PlayerPrefs.GetInt("Level1isComplete"));
    }

    [Theory]
    [InlineData(18, 3)]
    [InlineData(17, 2)]
    [InlineData(9, 1)]
    public void TheStarsFollowTheLivesLeftAndOnlyABetterRatingIsKept(int lives, int stars)
    {
        // The slot starts with two stars in total and a two-star rating on level 1, which the
        // Max(stars, 2) checks read back.
        SaveFile(1, 2, 2);
        ToLevel(1);
        // Each ChangeHp press takes one life, so 20 - lives presses are needed: three for 17.
        for (int i = lives; i < 20; i++) Do("press GameManager GameManager.ChangeHp");
        // Setting nowLevel to levelNumber lets the result screen appear without playing the waves.
        Level.nowLevel = Level.levelNumber;
        Do("wait 3");
        Assert.Equal(stars, StarsShown());
        // Only a better rating replaces the stored 2: 18 lives store 3, while 17 and 9 keep 2.
        Assert.Equal(System.Math.Max(stars, 2), PlayerPrefs.GetInt("Level1"));
        Assert.Equal(System.Math.Max(stars, 2), PlayerPrefs.GetInt("AllStar"));
    }
}
