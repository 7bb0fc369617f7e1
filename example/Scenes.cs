// The host's part that Unity's editor would hold: each scene's objects and the prefabs, built in
// code with the game's own components and wired as the inspector would wire them. The art and
// sounds are blank placeholders: a Sprite or an AudioClip here is only a name.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Register must run after Host.Reset and before the first scene load, because it fills the static
/// prefab fields and lists that the scene builders and Level read later. The two lists are emptied
/// first, so a second Register rebuilds them from nothing instead of appending duplicates.
/// </summary>
public static class Scenes
{
    // Prefabs, built once and shared by the Map's skill trees and the levels, as prefab assets are.
    static GameObject[] jian, pao, magic, bin, summons;
    /// <summary>
    /// Filled only by the barracks line in Towers, one entry per barracks tower index 0 to 4, then
    /// copied into every level's object pool.
    /// </summary>
    static readonly List<Solder_type> soldiers = new List<Solder_type>();
    /// <summary>
    /// One prefab per distinct Bullet_Type, deduplicated in Towers. The arrow line yields one kind
    /// (Jian), the mage line two (Magic and Hmagic), and the cannon line four (Pao1's value plus 0,
    /// 1, 2 and 3).
    /// </summary>
    static readonly List<Bullet_type> bullets = new List<Bullet_type>();
    /// <summary>
    /// Single shared prefabs read by Level. The two shadows are plain sprites with no behaviour and
    /// reach GameManager as SummonPrefabs and StonePrefabs.
    /// </summary>
    static GameObject goblin, stone, stoneBlast, shellBlast, summonShadow, stoneShadow;

    /// <summary>Builds the prefabs and registers the scenes and the level prefabs with the engine.</summary>
    public static void Register()
    {
        soldiers.Clear();
        bullets.Clear();
        // The goblin has 60 hp, 8 damage, speed 1 and armour 0. Being an Enemy, it gets a solid
        // collider of radius 0.25 (see Unit).
        goblin = Unit("Goblin", "Enemy", Species.Enemy, 60, 8, 1, 0);
        var e = goblin.GetComponent<Enemy>();
        e.Enemytype = Enemy_Type.Goblin;
        e.money = 10;
        // Three summons, named Summon1 to Summon3, with Summon_Type cast from 0, 1 and 2. Each is
        // a trigger-collider unit with 80 hp and armour 1. The same array is passed to the Map's
        // Summon skill tree, to GameManager.binPrefabs and to the pool's summon entries.
        summons = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            summons[i] = Unit("Summon" + (i + 1), "Soldier", Species.Summon, 80, 8, 1, 1);
            summons[i].GetComponent<Solider>().summonType = (Summon_Type)i;
        }
        // The falling stone is tagged DownStone and has no collider of its own, only a DownStone
        // behaviour with damage 30 and speed 8.
        stone = Sprite("Stone", null, 0, 0);
        stone.tag = "DownStone";
        var s = stone.AddComponent<DownStone>();
        s.damage = 30;
        s.speed = 8;
        // The stone's impact is also tagged DownStone and has a trigger circle of radius 0.7, so
        // units it overlaps get trigger messages. The pool files it under DownExplosion.
        stoneBlast = Sprite("StoneExplosion", null, 0, 0);
        stoneBlast.tag = "DownStone";
        stoneBlast.AddComponent<Animator>();
        stoneBlast.AddComponent<CircleCollider2D>().isTrigger = true;
        stoneBlast.GetComponent<CircleCollider2D>().radius = 0.7f;
        stoneBlast.AddComponent<StoneExplosion>();
        // The shell impact has no collider; the splash circle sits on the cannon bullets instead
        // (see Bullet). The pool files it under PaoExplosion.
        shellBlast = Sprite("ShellExplosion", null, 0, 0);
        shellBlast.AddComponent<Animator>();
        shellBlast.AddComponent<BulletExplosion>();
        summonShadow = Sprite("SummonShadow", null, 0, 0);
        stoneShadow = Sprite("StoneShadow", null, 0, 0);
        // Costs: build, upgrade to 2, to 3, branch 1, branch 2.
        jian = Towers(TurretType.JianTurret, "Arrow Tower", new[] { 70, 100, 140, 180, 200 }, new[] { 12f, 18, 26, 36, 30 }, new[] { 0.8f, 0.7f, 0.6f, 0.6f, 0.4f });
        // The damage and rate arrays are indexed like the costs: entry i belongs to tower i of the
        // line, so index 4 is the second branch. For the barracks the damage goes to that tower's
        // footman, while rate becomes the turret's Ratetime.
        pao = Towers(TurretType.PaoTurret, "Cannon", new[] { 100, 130, 160, 220, 240 }, new[] { 20f, 28, 38, 52, 46 }, new[] { 2f, 1.8f, 1.6f, 1.5f, 1.2f });
        magic = Towers(TurretType.MagicTurret, "Mage Tower", new[] { 90, 120, 150, 200, 220 }, new[] { 16f, 24, 32, 44, 40 }, new[] { 1.2f, 1.1f, 1, 1, 0.8f });
        bin = Towers(TurretType.BinTurret, "Barracks", new[] { 80, 100, 130, 180, 200 }, new[] { 6f, 9, 12, 16, 14 }, new[] { 10f, 9, 8, 7, 7 });
        // Scene builders are stored here, not run. Host runs one inside Load after clearing the
        // previous scene, so each load builds fresh scene objects while the prefabs above stay
        // shared.
        Host.AddScene("StartMenu", StartMenu);
        Host.AddScene("Loading", Loading);
        Host.AddScene("Map", Map);
        Host.AddScene("Gameplay", Gameplay);
        // Level prefabs are built once, here, and only registered as resources. Level1 starts with
        // 250 gold and a six-point route entering at (-1, 4). It has four build spots, each paired
        // with a rally point on the road, and three waves of 6, 8 and 10 goblins.
        Host.AddResource("Level1", Level(1, 250, new[] { V(-1, 4), V(4, 4), V(4, 1), V(10, 1), V(10, 5), V(15, 5) },
            new[] { (V(2, 2.5f), V(2, 4)), (V(6, 2.5f), V(6, 1)), (V(8, 3), V(10, 3)), (V(12, 3.5f), V(12, 5)) },
            Waves((15, 6, 1.5f), (18, 8, 1.5f), (20, 10, 1.2f))));
        // Level2 has the same shape, with 600 gold and four waves. Its first tuple (15, 8, 0.8)
        // gives timeRates 15 and a wave of eight goblins at rate 0.8.
        Host.AddResource("Level2", Level(2, 600, new[] { V(-1, 1), V(5, 1), V(5, 6), V(11, 6), V(11, 2), V(15, 2) },
            new[] { (V(3, 2.5f), V(3, 1)), (V(7, 4), V(5, 4)), (V(9, 4.5f), V(9, 6)), (V(13, 3.5f), V(13, 2)) },
            Waves((15, 8, 0.8f), (18, 10, 1.2f), (20, 12, 1f), (20, 14, 1f))));
    }

    /// <summary>
    /// Each Art or Clip call makes a new asset object, so two sprites with the same name are still
    /// distinct objects. Show prints only their names.
    /// </summary>
    static Vector2 V(float x, float y) => new Vector2(x, y);
    static Sprite Art(string name) => new Sprite { name = name };
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// The parent is set before the local position, so x and y are relative to the parent.
    /// SetActive runs last, which lets an object be created already inactive.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Creates the holder object but returns only the component; callers reach the object through
    /// .gameObject.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true) where T : Component, new() =>
        Obj(name, parent, x, y, active).AddComponent<T>();

    static Text Label(string name, GameObject parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// A UI image whose sprite has the object's own name, so its Show line reads "image Delete …"
    /// for an icon named Delete.
    /// </summary>
    static GameObject Icon(string name, GameObject parent, bool active = true)
    {
        var g = Obj(name, parent, 0, 0, active);
        g.AddComponent<Image>().sprite = Art(name);
        return g;
    }

    /// <summary>
    /// The world counterpart of Icon: a SpriteRenderer whose sprite has the object's name. Show
    /// also prints its world position.
    /// </summary>
    static GameObject Sprite(string name, GameObject parent, float x, float y, bool active = true)
    {
        var g = Obj(name, parent, x, y, active);
        g.AddComponent<SpriteRenderer>().sprite = Art(name);
        return g;
    }

    /// <summary>
    /// Every scene camera carries that scene's music. The clip is named after the argument and Play
    /// is already called during the build. In Level the camera is a child of the level prefab, so
    /// each level copy brings its own.
    /// </summary>
    static AudioSource Camera(string music, GameObject parent = null)
    {
        var g = Obj("Main Camera", parent);
        g.tag = "MainCamera";
        g.AddComponent<Camera>();
        var a = g.AddComponent<AudioSource>();
        a.clip = Clip(music);
        a.Play();
        return a;
    }

    /// <summary>
    /// Builds the stat record and an HP slider child 0.4 above the unit, starting full at value 1.
    /// rateTime is fixed at 1 for every unit, and the icon is the unit's name plus "Icon".
    /// </summary>
    static Role Role(GameObject g, string name, Species type, float hp, float damage, float speed, int armor)
    {
        var bar = Add<Slider>("HP", g, 0, 0.4f);
        bar.value = 1;
        return new Role { enemyName = name, type = type, HP = hp, damage = damage, speed = speed, armor = armor, rateTime = 1, icon = Art(name + "Icon"), hpSilder = bar };
    }

    /// <summary>An enemy, soldier or summon: tag, layer "Role", a collider (a trigger for the units), an Animator, a hp bar and its Enemy or Solider.</summary>
    static GameObject Unit(string name, string tag, Species type, float hp, float damage, float speed, int armor)
    {
        var g = Sprite(name, null, 0, 0);
        g.tag = tag;
        g.layer = LayerMask.NameToLayer("Role");
        var c = g.AddComponent<CircleCollider2D>();
        // Only enemies get a solid collider; soldiers and summons are triggers. The host reports a
        // pair only when at least one side is a trigger, so goblin-with-goblin overlaps send
        // nothing while goblin-with-footman overlaps do. The radius is 0.25 for enemies and 0.5
        // for the others.
        c.isTrigger = type != Species.Enemy;
        c.radius = type == Species.Enemy ? 0.25f : 0.5f;
        g.AddComponent<Animator>();
        var role = Role(g, name, type, hp, damage, speed, armor);
        if (type == Species.Enemy) g.AddComponent<Enemy>().property = role;
        else g.AddComponent<Solider>().property = role;
        return g;
    }

    /// <summary>
    /// One tower line: index 0 to 2 the levels 1 to 3, index 3 and 4 the two level-3 branches, each
    /// with its own bullet kind (or, for the barracks, its own soldier kind).
    /// </summary>
    static GameObject[] Towers(TurretType type, string title, int[] costs, float[] damage, float[] rate)
    {
        var t = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // Indices 0 to 2 give "Arrow Tower 1" to "Arrow Tower 3"; index 3 gives "Arrow Tower
            // 4A" and index 4 gives "Arrow Tower 4B".
            string name = title + (i < 3 ? " " + (i + 1) : i == 3 ? " 4A" : " 4B");
            var g = Sprite(name, null, 0, 0);
            g.tag = "Turret";
            g.AddComponent<Animator>();
            var range = g.AddComponent<CircleCollider2D>();
            range.isTrigger = true;
            // A trigger circle of radius 2.3 for mage towers and 2.6 for the rest. The AttackRange
            // sprite below is a child that starts hidden.
            range.radius = type == TurretType.MagicTurret ? 2.3f : 2.6f;
            Sprite("AttackRange", g, 0, 0, false);
            var turret = g.AddComponent<Turret>();
            // isSkill marks the two branch towers, indices 3 and 4. Branch A gets three skill
            // icons, branch B two, and the levels none. The upgrade arrays start empty and are
            // filled after the loop, because later towers do not exist yet when an earlier one is
            // built.
            turret.property = new TurretData
            {
                turretPrafab = g, nowCost = costs[i], type = type, isSkill = i > 2, Ratetime = rate[i], damage = damage[i], name = name, icon = Art(name + "Icon"),
                UpgradePrafabs = new GameObject[0], UpgradeCosts = new int[0], chooseIcon = new Sprite[0],
                skillsIcon = i == 3 ? new[] { Art(name + "Skill1"), Art(name + "Skill2"), Art(name + "Skill3") } : i == 4 ? new[] { Art(name + "Skill1"), Art(name + "Skill2") } : new Sprite[0],
            };
            if (type == TurretType.JianTurret)
            {
                // The arrow line gets two archers at x = -0.2 and x = 0.2, each with its own
                // Animator.
                turret.striker1 = Sprite("Archer1", g, -0.2f, 0.3f);
                turret.striker2 = Sprite("Archer2", g, 0.2f, 0.3f);
                turret.striker1.AddComponent<Animator>();
                turret.striker2.AddComponent<Animator>();
                turret.property.bulletType = Bullet_Type.Jian;
            }
            else if (type == TurretType.MagicTurret)
            {
                turret.magicer = Sprite("Mage", g, 0, 0.4f);
                turret.magicer.AddComponent<Animator>();
                turret.magicTurret = Sprite("Crystal", g, 0, 0.2f);
                turret.magicTurret.AddComponent<Animator>();
                turret.attack = Obj("FirePoint", g, 0, 0.6f);
                // Only the second branch (index 4) fires Hmagic; levels 1 to 3 and branch A all
                // share Magic.
                turret.property.bulletType = i == 4 ? Bullet_Type.Hmagic : Bullet_Type.Magic;
            }
            else if (type == TurretType.PaoTurret)
            {
                turret.battery = Sprite("Battery", g, 0, 0.2f);
                turret.battery.AddComponent<Animator>();
                turret.posAttack = Obj("FirePoint", g, 0, 0.5f);
                // Cannon bullets step up with the level. Indices 0, 1 and 2 give Pao1's value plus
                // 0, 1 and 2. Min caps both branches (indices 3 and 4) at plus 3, so they share
                // one kind.
                turret.property.bulletType = (Bullet_Type)((int)Bullet_Type.Pao1 + System.Math.Min(i, 3));
            }
            else
            {
                // Barracks towers get a footman prefab instead of a bullet. It has hp 50 + 15·i
                // (50 to 110), the line's damage, speed 1.5, and armour i / 2 by integer division,
                // which gives 0, 0, 1, 1, 2.
                turret.solderPrafabs = Unit("Footman " + (i + 1), "Soldier", Species.Soldier, 50 + 15 * i, damage[i], 1.5f, i / 2);
                turret.solderPrafabs.GetComponent<Solider>().solderType = (Solder_Type)i;
                soldiers.Add(new Solder_type { type = (Solder_Type)i, Prefabs = turret.solderPrafabs });
            }
            // Bullet prefabs are keyed by kind. The first tower of a kind builds its bullet and
            // later towers of that kind reuse it; the barracks never add one.
            if (type != TurretType.BinTurret && !bullets.Exists(b => b.type == turret.property.bulletType))
                bullets.Add(new Bullet_type { type = turret.property.bulletType, Prefabs = Bullet(type, turret.property.bulletType) });
            t[i] = g;
        }
        // A second pass wires the upgrade chain. Levels 1 and 2 each offer one upgrade, to the
        // next level. Level 3 offers both branches, for example costs 180 and 200 for the arrow
        // tower. The branches keep empty upgrade arrays.
        for (int i = 0; i < 3; i++)
        {
            var data = t[i].GetComponent<Turret>().property;
            data.UpgradePrafabs = i < 2 ? new[] { t[i + 1] } : new[] { t[3], t[4] };
            data.UpgradeCosts = i < 2 ? new[] { costs[i + 1] } : new[] { costs[3], costs[4] };
            if (i == 2) data.chooseIcon = new[] { Art(title + " 4A Icon"), Art(title + " 4B Icon") };
        }
        return t;
    }

    /// <summary>
    /// A bullet prefab named after its kind. Cannon shells move at speed 5 and carry a trigger
    /// circle of radius 1.4; all other bullets move at 8 and have no collider.
    /// </summary>
    static GameObject Bullet(TurretType type, Bullet_Type kind)
    {
        var g = Sprite(kind.ToString(), null, 0, 0);
        var b = g.AddComponent<Bullet>();
        b.type = type;
        b.bulletType = kind;
        b.bulletSpeed = type == TurretType.PaoTurret ? 5 : 8;
        if (type == TurretType.PaoTurret)
        {
            var splash = g.AddComponent<CircleCollider2D>();
            splash.isTrigger = true;
            splash.radius = 1.4f;
        }
        return g;
    }

    /// <summary>
    /// Each tuple becomes one WaveAll holding a single goblin Wave: next goes to timeRates, count
    /// to EnemyCount and rate to rate. For example, (15, 6, 1.5f) gives six goblins at rate 1.5
    /// with timeRates 15.
    /// </summary>
    static WaveAll[] Waves(params (float next, int count, float rate)[] waves)
    {
        var all = new WaveAll[waves.Length];
        for (int i = 0; i < waves.Length; i++)
            all[i] = new WaveAll { timeRates = waves[i].next, enemyPrafabs = new[] { new Wave { name = Enemy_Type.Goblin, EnemyCount = waves[i].count, rate = waves[i].rate } } };
        return all;
    }

    /// <summary>
    /// The SetUp and Choose panels start hidden. Each of the three save slots gets a hidden slot
    /// tree and an always active Choose{i}NewSize icon beside it.
    /// </summary>
    static void StartMenu()
    {
        Camera("MenuMusic");
        var m = Add<StartManager>("StartManager");
        m.Sound = m.gameObject.AddComponent<AudioSource>();
        m.ClickUI = Clip("Click");
        m.StartButton = Icon("StartButton", null);
        m.setUpUI = Obj("SetUp", null, 0, 0, false);
        m.soundSlider = Add<Slider>("SoundSlider", m.setUpUI);
        m.chooseUI = Obj("Choose", null, 0, 0, false);
        m.chooseUI.AddComponent<Animator>();
        for (int i = 1; i <= 3; i++)
        {
            // The Obj calls run innermost first. They create Choose{i}Size (inactive, under
            // Choose), then Frame under it, then Panel under Frame, which then holds the Delete
            // icon and a Stars/Text label.
            var panel = Obj("Panel", Obj("Frame", Obj("Choose" + i + "Size", m.chooseUI, 0, 0, false)));
            Icon("Delete", panel);
            Label("Text", Obj("Stars", panel));
            Icon("Choose" + i + "NewSize", m.chooseUI);
        }
        m.DeterUI = Obj("Deter", null, 0, 0, false);
        Label("Question", m.DeterUI, "Delete this save?");
    }

    /// <summary>
    /// The slider named Loading is kept in no field here. mapLoading and LevelLoading both start
    /// hidden.
    /// </summary>
    static void Loading()
    {
        Camera("LoadingMusic");
        Add<Slider>("Loading");
        var l = Add<Loading>("LoadingScreen");
        l.mapLoading = Icon("MapLoading", null, false);
        l.LevelLoading = Icon("LevelLoading", null, false);
    }

    /// <summary>
    /// The level itself is not part of this scene; the level prefabs exist only as the Level1 and
    /// Level2 resources registered in Register.
    /// </summary>
    static void Gameplay()
    {
        Add<LevelLoading>("LevelLoading");
    }

    static void Map()
    {
        Camera("MapMusic");
        var effect = Add<SkillClickEffect>("SkillClickEffect");
        var map = Add<MapManager>("MapManager");
        map.StarNumber = 69;
        map.Sound = map.gameObject.AddComponent<AudioSource>();
        map.ButtonClick = Clip("Click");
        map.SkillClick = Clip("SkillClick");
        map.textStarNumber = Label("StarNumber", null);
        map.BlackBg = Obj("BlackBg", null, 0, 0, false);
        // BlackBg is a black overlay at 0.6 alpha and starts hidden. The skill tree, settings and
        // level panels are all its children.
        map.BlackBg.AddComponent<Image>().color = new Color(0, 0, 0, 0.6f);
        var tree = Obj("SkillTree", map.BlackBg, 0, 0, false);
        map.skillTreeStarNumber = Label("Points", tree);
        var hint = Obj("Hint", tree, 0, 0, false);
        Label("Name", hint);
        Label("Description", hint);
        // Each node's handler, as its button calls it: Attack, Rate, Cost, Hp, armOur, Spell.
        effect.propert = new List<SkillManager>
        {
            Tree(tree, hint, Skilldetail.SkillType.Jian, "ARCAR", jian),
            Tree(tree, hint, Skilldetail.SkillType.Bin, "HOASH", bin),
            Tree(tree, hint, Skilldetail.SkillType.Magic, "ARCAR", magic),
            Tree(tree, hint, Skilldetail.SkillType.Pao, "ARCAR", pao),
            Tree(tree, hint, Skilldetail.SkillType.StoneDown, "AAAAA", new[] { stone }),
            Tree(tree, hint, Skilldetail.SkillType.Summon, "HAOSH", summons),
        };
        var setUp = Obj("SetUp", map.BlackBg, 0, 0, false);
        map.soundSlider = Add<Slider>("SoundSlider", setUp);
        var ui = Obj("CheckPointUI", map.BlackBg, 0, 0, false);
        Icon("Picture", Obj("Map", ui));
        var stars = Obj("Star", ui);
        // The five star, hero and steel icons start tinted Color.black.
        foreach (var n in new[] { "Star1", "Star2", "Star3", "Hero", "Steel" })
            Icon(n, stars).GetComponent<Image>().color = Color.black;
        Label("Text", Obj("Title", ui));
        var content = Obj("Content", ui);
        Icon("Frame", content);
        var body = Obj("Body", content);
        Icon("Frame", body);
        Label("Text", body);
        // Level 2's marker is built first so that level 1's marker can store it as nextLevel; it
        // is then hidden at the end. Only level 1 gets a road: three hidden dots at (3.7, 2.5),
        // (5.4, 3) and (7.1, 3.5).
        var level2 = Marker(2, 9, 4, "Marsh Road", "Goblins wade through the marsh in four waves.", null, null);
        var road = Obj("Road1");
        for (int i = 1; i <= 3; i++) Sprite("Dot" + i, road, 2 + 1.7f * i, 2 + 0.5f * i, false);
        Marker(1, 2, 2, "Green Valley", "Three waves of goblins come down the valley road.", road, level2);
        level2.SetActive(false);
    }

    /// <summary>
    /// A clickable level marker at (x, y) with tag CheckPoint and a box collider. Three hidden star
    /// sprites sit above it at offsets (-0.3, 0.6), (0, 0.7) and (0.3, 0.6).
    /// </summary>
    static GameObject Marker(int n, float x, float y, string title, string text, GameObject road, GameObject next)
    {
        var g = Sprite("Level" + n, null, x, y);
        g.tag = "CheckPoint";
        g.AddComponent<BoxCollider2D>();
        var c = g.AddComponent<CheckPoint>();
        c.thisLevel = n;
        c.nameLevel = title;
        c.descirpt = text;
        c.Map = Art("Level" + n + "Map");
        c.PointRoad = road;
        c.nextLevel = next;
        c.starSetActive = new[] { Sprite("Star1", g, -0.3f, 0.6f, false), Sprite("Star2", g, 0, 0.7f, false), Sprite("Star3", g, 0.3f, 0.6f, false) };
        return g;
    }

    /// <summary>
    /// One skill tree panel of five nodes. The tree sits 100 units up per SkillType value and its
    /// nodes are 80 apart along x. Node i needs 1 + i / 2 stars (1, 1, 2, 2, 3) and has needNumber
    /// 1 + i % 3 (1, 2, 3, 1, 2). handlers needs at least five letters, and letter i picks node i's
    /// bonus. Any letter other than A, R, C, H or O falls to spell resistance, which is how S
    /// works.
    /// </summary>
    static SkillManager Tree(GameObject panel, GameObject hint, Skilldetail.SkillType type, string handlers, GameObject[] effects)
    {
        var m = Add<SkillManager>(type + "Tree", panel, 0, 100 * (int)type);
        m.slider = Add<Slider>("Bar", m.gameObject);
        m.effectGameObjects = effects;
        m.Skills = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            var d = new Skilldetail { skillName = type + " " + (i + 1), needStar = 1 + i / 2, skillType = type };
            switch (handlers[i])
            {
                case 'A': d.attackImport = 2; d.description = "+2 attack"; break;
                case 'R': d.rateTime = 0.05f; d.description = "0.05 s less between shots"; break;
                case 'C': d.subMoney = 5; d.description = "Costs 5 gold less"; break;
                case 'H': d.hpImport = 20; d.description = "+20 health"; break;
                case 'O': d.armorImport = 1; d.description = "+1 armour"; break;
                default: d.spellsImport = 1; d.description = "+1 spell resistance"; break;
            }
            var node = Add<Skill>(type + "Skill" + i, m.gameObject, 80 * i, 0);
            node.gameObject.AddComponent<Image>().sprite = Art(d.skillName);
            node.detail = d;
            node.Hint = hint;
            node.needNumber = 1 + i % 3;
            // The badge shows the node's star cost, e.g. "3" for the fifth node.
            Label("Text", Icon("Badge", node.gameObject), d.needStar.ToString());
            m.Skills[i] = node.gameObject;
        }
        return m;
    }

    /// <summary>
    /// A level prefab: its camera and music, the managers, the route and its spawner, the road
    /// colliders, the build spots and the HUD with every panel that the code finds by name.
    /// </summary>
    static GameObject Level(int n, int money, Vector2[] route, (Vector2 spot, Vector2 rally)[] spots, WaveAll[] waves)
    {
        // The whole level is one tree under Level{n}, so one Instantiate copies it all. The clone
        // repoints fields that refer inside the tree, such as the HUD labels, panels and spawner,
        // at the copy. References to the shared tower, summon and shadow prefabs lie outside the
        // tree and keep pointing at the originals.
        var level = Obj("Level" + n);
        var hud = Obj("HUD", level);
        var gm = Add<GameManager>("GameManager", level);
        gm.Sound = gm.gameObject.AddComponent<AudioSource>();
        gm.background = Camera("BattleMusic", level);
        // The player starts with 20 lives. levelNumber is the wave count: 3 for Level1 and 4 for
        // Level2.
        gm.hp = 20;
        gm.money = money;
        gm.levelNumber = waves.Length;
        gm.hpText = Label("Hp", hud);
        gm.moneyText = Label("Money", hud);
        gm.moneyText.gameObject.AddComponent<Animator>();
        gm.nowLevelText = Label("Wave", hud);
        gm.SummonPrefabs = summonShadow;
        gm.StonePrefabs = stoneShadow;
        gm.binPrefabs = summons;
        gm.summonSlider = Add<Slider>("SummonCard", hud);
        gm.downstoneSlider = Add<Slider>("StoneCard", hud);
        gm.pausePanel = Obj("Pause", hud, 0, 0, false);
        gm.soundSlider = Add<Slider>("SoundSlider", gm.pausePanel);
        // Each list names the parts to build, in order (see Inform).
        gm.peopleinfrom = Inform("PeopleInform", hud, "icon", "Name", "HpSilder", "attackN", "Armor", "Spell");
        gm.turretinfrom = Inform("TurretInform", hud, "icon", "Name", "attackN", "attackSpeed");
        gm.turretBininform = Inform("BarracksInform", hud, "icon", "Name", "SolderHP", "attackN", "Armor", "Spell");
        gm.ResultUI = Obj("Result", hud, 0, 0, false);
        var victory = Obj("Victory", gm.ResultUI, 0, 0, false);
        var won = Obj("Stars", victory);
        // The three victory stars start hidden under Result/Victory/Stars.
        for (int i = 1; i <= 3; i++) Icon("Star" + i, won, false);
        Label("Text", Obj("Defeat", gm.ResultUI, 0, 0, false), "Defeat");
        gm.enemyIcon = Icon("EnemyIcon", hud);
        gm.ButtonClick_S = Clip("Click");
        gm.DownStone_S = Clip("StoneFall");
        gm.Victory_S = Clip("Victory");
        gm.ShowStar_S = Clip("Star");
        gm.Hpdown_S = Clip("LifeLost");
        gm.StartWar_s = Clip("WarHorn");

        // The build manager gets all five prefabs of each tower line. Its build, upgrade, level-3
        // choice and max panels all start hidden in the HUD.
        var bm = Add<BulidManager>("BulidManager", level);
        bm.jianTurrets = jian;
        bm.paoTurrets = pao;
        bm.magicTurrets = magic;
        bm.binTurrets = bin;
        bm.gather = Art("Gather");
        bm.gatherAttack = Art("GatherAttack");
        bm.DestroyTurret_S = Clip("Destroy");
        bm.BuildTurret = Obj("BuildTurret", hud, 0, 0, false);
        bm.initialJianM = Label("JianPrice", bm.BuildTurret);
        bm.initialPaoM = Label("PaoPrice", bm.BuildTurret);
        bm.initialMagciM = Label("MagicPrice", bm.BuildTurret);
        bm.initialBinM = Label("BinPrice", bm.BuildTurret);
        bm.UpgradeTurret = Obj("UpgradeTurret", hud, 0, 0, false);
        bm.upgradeM = Label("UpgradePrice", bm.UpgradeTurret);
        bm.upgradeForbidden = Icon("UpgradeForbidden", bm.UpgradeTurret, false);
        bm.upgradeButton = Icon("UpgradeGather", bm.UpgradeTurret);
        bm.Level3Turret = Obj("Level3Turret", hud, 0, 0, false);
        Icon("choose1", bm.Level3Turret);
        Icon("choose2", bm.Level3Turret);
        bm.upgradeChoose1M = Label("Choose1Price", bm.Level3Turret);
        bm.upgradeChoose2M = Label("Choose2Price", bm.Level3Turret);
        bm.chooseForbidden1 = Icon("Choose1Forbidden", bm.Level3Turret, false);
        bm.chooseForbidden2 = Icon("Choose2Forbidden", bm.Level3Turret, false);
        bm.chooseButton = Icon("ChooseGather", bm.Level3Turret);
        bm.skillTurret = Obj("SkillTurret", hud, 0, 0, false);
        bm.maxButton = Icon("MaxGather", bm.skillTurret);
        Icon("Sell", bm.skillTurret);
        for (int i = 1; i <= 3; i++) Icon("Skill" + i, bm.skillTurret);

        // The pool holds one goblin entry, the five footmen, three summons, every bullet kind
        // Towers built, both explosions and the stone.
        var pool = Add<ObjcetPool>("ObjcetPool", level);
        pool.enemy_s.Add(new Enemy_type { type = Enemy_Type.Goblin, Prefabs = goblin });
        pool.solder_s.AddRange(soldiers);
        for (int i = 0; i < 3; i++) pool.summon_s.Add(new Summon_type { type = (Summon_Type)i, Prefabs = summons[i] });
        pool.bullet_s.AddRange(bullets);
        pool.explosion_s.Add(new Explosion_type { type = Explosion_Type.PaoExplosion, Prefabs = shellBlast });
        pool.explosion_s.Add(new Explosion_type { type = Explosion_Type.DownExplosion, Prefabs = stoneBlast });
        pool.downStone_s.Add(new DownStone_type { type = DownStone_Type.Stone, Prefabs = stone });
        Add<UICreateTurret>("UICreateTurret", level).CreateTurret_S = Clip("Build");

        // Route points are made only for route indices 1 onward; route[0] becomes StartPoint
        // instead. Each neighbouring pair also gets a Road sprite at its midpoint whose box is one
        // wider than the gap on each axis. For example, (-1, 4) to (4, 4) gives a road at (1.5, 4)
        // sized 6 by 1.
        var root = Add<RootPoint>("Route", level);
        for (int i = 1; i < route.Length; i++)
        {
            Obj("Point" + i, root.gameObject, route[i].x, route[i].y);
            Vector2 a = route[i - 1], b = route[i];
            var road = Sprite("Road" + i, level, (a.x + b.x) / 2, (a.y + b.y) / 2);
            road.tag = "Road";
            road.layer = LayerMask.NameToLayer("Road");
            road.AddComponent<BoxCollider2D>().size = new Vector2(System.Math.Abs(a.x - b.x) + 1, System.Math.Abs(a.y - b.y) + 1);
        }
        var spawner = Add<EnemyCreate>("EnemyCreate", level);
        spawner.waveAlls = waves;
        spawner.startposition = Obj("StartPoint", level, route[0].x, route[0].y).transform;
        spawner.root = root;
        gm.enemyCreatePanel.Add(spawner.gameObject);
        // Each spot gets a box collider on layer CreatTurret, an empty TurretData and an
        // itemposition child. The rally point is given in level coordinates and turned into an
        // offset from the spot. For example, spot (2, 2.5) with rally (2, 4) puts the child at (0,
        // 1.5).
        for (int i = 0; i < spots.Length; i++)
        {
            var g = Sprite("Spot" + (i + 1), level, spots[i].spot.x, spots[i].spot.y);
            g.tag = "CreateTurret";
            g.layer = LayerMask.NameToLayer("CreatTurret");
            g.AddComponent<BoxCollider2D>();
            g.AddComponent<CreateTurret>().nowData = new TurretData();
            Obj("itemposition", g, spots[i].rally.x - spots[i].spot.x, spots[i].rally.y - spots[i].spot.y);
        }
        return level;
    }

    /// <summary>An info panel with the parts that GameManager finds by name.</summary>
    static GameObject Inform(string name, GameObject parent, params string[] parts)
    {
        // The panel starts hidden and its parts are built in the order given. Any name other than
        // icon, Name, HpSilder, Armor or Spell becomes a child with a Text label, e.g.
        // attackN/Text.
        var panel = Obj(name, parent, 0, 0, false);
        foreach (var p in parts)
        {
            if (p == "icon") Icon(p, panel);
            else if (p == "Name") Label(p, panel);
            else if (p == "HpSilder")
            {
                var bar = Add<Slider>(p, panel);
                Icon("Background", bar.gameObject);
                Icon("Fill", bar.gameObject);
                Label("Text", bar.gameObject);
            }
            else if (p == "Armor" || p == "Spell")
            {
                var row = Obj(p, panel);
                // Armor and Spell rows each hold three icons, e.g. Armor1 to Armor3.
                for (int i = 1; i <= 3; i++) Icon(p + i, row);
            }
            else Label("Text", Obj(p, panel));
        }
        return panel;
    }
}
