//放置生物类型
public enum Species
{
    /// <summary>
    /// The three kinds of unit placed in the scene.
    /// </summary>
    Soldier,Enemy,Summon
}
//召唤生物类型
public enum Summon_Type
{
    /// <summary>
    /// The three summoned unit kinds.
    /// </summary>
    Summon1,Summon2,Summon3
}
//敌人类型
public enum Enemy_Type
{
    /// <summary>
    /// Enemy kinds.
    /// </summary>
    Goblin
}
//士兵类型
public enum Solder_Type
{
    /// <summary>
    /// The five soldier kinds.
    /// </summary>
    Solder1,Solder2,Solder3,Solder4,Solder5
}
//子弹发射类型
public enum Bullet_Type
{
    /// <summary>
    /// The projectile kinds fired by turrets.
    /// </summary>
    Jian, Bullet, Pao1, Pao2, Pao3, Pao4, Magic,Hmagic
}
//掉落类型
public enum  DownStone_Type
{
    Stone
}
//爆炸特效
public enum Explosion_Type
{
    /// <summary>
    /// The two explosion effects.
    /// </summary>
    PaoExplosion,DownExplosion
}
//箭塔类型
public enum Turret_Type
{
    /// <summary>
    /// Five upgrade levels for each of the four turret families, grouped in blocks of five.
    /// </summary>
    JianLevel1,JianLevel2,JianLevel3,JianLevel4,JianLevel5,
    BinLevel1, BinLevel2, BinLevel3, BinLevel4, BinLevel5,
    PaoLevel1, PaoLevel2, PaoLevel3, PaoLevel4, PaoLevel5,
    MagicLevel1, MagicLevel2, MagicLevel3, MagicLevel4, MagicLevel5
}
//箭塔描述
public enum TurretType { JianTurret,BinTurret,PaoTurret,MagicTurret}
