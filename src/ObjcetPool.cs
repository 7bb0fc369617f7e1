/*
 * Keeps a scene-wide pool of reusable game objects for seven kinds: enemies, turrets, bullets,
 * explosions, soldiers, summons and stones. The public lists are filled in the Inspector and map
 * each enum value to a prefab. Each private dictionary holds the inactive objects for each enum
 * value. Get hands out a pooled object, reactivating and repositioning it, or instantiates the
 * matching prefab when that list is empty; Add stores an object back and deactivates it. A type's
 * list is created only by Get, so an object is kept by Add only after at least one Get of its
 * type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象池
/// </summary>
public class ObjcetPool : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake; Solider and StoneExplosion reach the pool only through this field, so a
    /// second ObjcetPool in the scene would replace the first as the target of every Get and Add.
    /// </summary>
    public static ObjcetPool instance; //单例对象

    /// <summary>
    /// Inspector rows pairing an enemy type with its prefab; GetPreByType takes the first matching
    /// row, so a later row with the same type is never used.
    /// </summary>
    public List<Enemy_type> enemy_s = new List<Enemy_type>(); //怪物种类
    public List<Turret_type> turret_s = new List<Turret_type>(); //炮塔种类
    public List<Bullet_type> bullet_s = new List<Bullet_type>(); //子弹种类
    public List<Explosion_type> explosion_s = new List<Explosion_type>(); //爆炸种类
    public List<Solder_type> solder_s = new List<Solder_type>();//士兵种类
    public List<Summon_type> summon_s = new List<Summon_type>();//召唤物种类
    public List<DownStone_type> downStone_s = new List<DownStone_type>();//陨石种类


    /// <summary>
    /// Idle enemies per type. A key is added on the first Get of that type, and Add puts objects in
    /// after deactivating them, so every stored object is inactive.
    /// </summary>
    private Dictionary<Enemy_Type, List<GameObject>> dic_enemy = new Dictionary<Enemy_Type, List<GameObject>>(); //怪物对象池
    private Dictionary<Turret_Type, List<GameObject>> dic_turret = new Dictionary<Turret_Type, List<GameObject>>();//炮塔对象池
    private Dictionary<Bullet_Type, List<GameObject>> dic_bullet = new Dictionary<Bullet_Type, List<GameObject>>();//子弹对象池
    private Dictionary<Explosion_Type, List<GameObject>> dic_explosion = new Dictionary<Explosion_Type, List<GameObject>>();//爆炸对象池
    private Dictionary<Solder_Type, List<GameObject>> dic_solder = new Dictionary<Solder_Type, List<GameObject>>();//士兵对象池
    private Dictionary<Summon_Type, List<GameObject>> dic_summon = new Dictionary<Summon_Type, List<GameObject>>();//召唤物对象池
    private Dictionary<DownStone_Type, List<GameObject>> dic_downstone = new Dictionary<DownStone_Type, List<GameObject>>();//陨石对象池

    private void Awake()
    {
        // Awake runs before the Start of objects loaded with the scene, so their Start methods can
        // already use instance.
        instance = this;       
    }

    //通过名字获取生成的物体
    private GameObject GetPreByType(Enemy_Type type)
    {
        // Linear search of the Inspector table that returns the first matching prefab, or null
        // when the type was never configured; Get then returns null as well.
        foreach (Enemy_type i in enemy_s)
        {
            if (i.type == type)
            {
                return i.Prefabs;
            }
        }
        return null;
    }

    /// <summary>
    /// Same first-match search as the enemy overload, over turret_s; each overload below repeats it
    /// for its own list.
    /// </summary>
    private GameObject GetPreByType(Turret_Type type)
    {
        foreach (Turret_type i in turret_s)
        {
            if (i.type == type)
            {
                return i.Prefabs;
            }
        }
        return null;
    }

    private GameObject GetPreByType(Bullet_Type type)
    {
        foreach (Bullet_type i in bullet_s)
        {
            if (i.type == type)
            {
                return i.Prefabs;
            }
        }
        return null;
    }

    private GameObject GetPreByType(Explosion_Type type)
    {
        foreach (Explosion_type i in explosion_s)
        {
            if (i.type == type)
            {
                return i.Prefabs;
            }
        }
        return null;
    }
    private GameObject GetPreByType(Solder_Type type)
    {
        foreach (Solder_type i in solder_s)
        {
            if(i.type == type)
            {
                return i.Prefabs;
            }
        }
        return null;
    }

    private GameObject GetPreByType(Summon_Type type)
    {
        foreach (Summon_type i in summon_s)
        {
            if (i.type == type)
            {
                return i.Prefabs;
            }
        }
        return null;
    }

    private GameObject GetPreByType(DownStone_Type type)
    {
        foreach (DownStone_type i in downStone_s)
        {
            if (i.type == type)
            {
                return i.Prefabs;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns an enemy at pos, taking the pooled one at index 0, so the oldest returned enemy is
    /// reused first; every other kind takes the last element instead.
    /// </summary>
    public GameObject Get(Enemy_Type type, Vector3 pos)
    {
        GameObject obj = null;

        //如果没有就添加
        if (!dic_enemy.ContainsKey(type))
        {
            // Creating the empty list here is what lets Add accept enemies of this type later.
            dic_enemy.Add(type, new List<GameObject>());
        }

        if (dic_enemy[type].Count > 0)
        {
            //生成
            obj = dic_enemy[type][0];
            dic_enemy[type].RemoveAt(0);
            //启动
            obj.SetActive(true);
            // Only reused enemies go through ResetAll, after SetActive; freshly instantiated ones
            // start from their prefab's state.
            obj.GetComponent<Enemy>().ResetAll();
            obj.transform.position = pos;
            // Rotation is reset to identity in case the object was rotated while it was active.
            obj.transform.rotation = Quaternion.identity;
        }
        else
        {
            GameObject pre = GetPreByType(type);
            if (pre != null)
            {
                obj = GameObject.Instantiate(pre, pos, Quaternion.identity);
            }
        }
        // Counted on every call, whichever branch ran. Add subtracts one only when the object is
        // newly stored, so returning the same enemy twice lowers the count once.
        GameManager.instance.Enemynumber++;
        return obj;
    }

    public GameObject Get(Turret_Type type ,Vector3 pos)
    {
        GameObject obj = null;

        //如果没有就添加
        if (!dic_turret.ContainsKey(type))
        {
            dic_turret.Add(type, new List<GameObject>());
        }

        if (dic_turret[type].Count > 0)
        {
            //生成
            int index = dic_turret[type].Count-1;
            obj = dic_turret[type][index];
            dic_turret[type].Remove(obj);
            obj.SetActive(true);
            obj.transform.position = pos;
            obj.transform.rotation = Quaternion.identity;
        }
        else
        {
            GameObject pre = GetPreByType(type);
            if (pre != null)
            {
                obj = GameObject.Instantiate(pre,pos,Quaternion.identity);
            }
        }
        return obj;
    }

    public GameObject Get(Bullet_Type type, Vector3 pos)
    {
        GameObject obj = null;

        //如果没有就添加
        if (!dic_bullet.ContainsKey(type))
        {
            dic_bullet.Add(type, new List<GameObject>());
        }

        if (dic_bullet[type].Count > 0)
        {
            //生成
            int index = dic_bullet[type].Count - 1;
            obj = dic_bullet[type][index];
            dic_bullet[type].Remove(obj);
            //启动
            obj.SetActive(true);
            obj.transform.position = pos;
            obj.transform.rotation = Quaternion.identity;
        }
        else
        {
            GameObject pre = GetPreByType(type);
            if (pre != null)
            {
                obj = GameObject.Instantiate(pre, pos, Quaternion.identity);
            }
        }
        return obj;
    }

    public GameObject Get(Explosion_Type type, Vector3 pos)
    {
        GameObject obj = null;

        //如果没有就添加
        if (!dic_explosion.ContainsKey(type))
        {
            dic_explosion.Add(type, new List<GameObject>());
        }

        if (dic_explosion[type].Count > 0)
        {
            //生成
            int index = dic_explosion[type].Count - 1;
            obj = dic_explosion[type][index];
            dic_explosion[type].Remove(obj);
            obj.SetActive(true);
            // A StoneExplosion's Start runs only on its first spawn, so on reuse a
            // DownStone-tagged explosion has its trigger and timer rearmed through ResetAnimation.
            if (obj.tag == "DownStone")
            {
                obj.GetComponent<StoneExplosion>().ResetAnimation();
            }
            obj.transform.position = pos;
            obj.transform.rotation = Quaternion.identity;
        }
        else
        {
            GameObject pre = GetPreByType(type);
            if (pre != null)
            {
                obj = GameObject.Instantiate(pre, pos, Quaternion.identity);
            }
        }
        return obj;
    }

    public GameObject Get(Solder_Type type,Vector3 pos)
    {
        GameObject obj = null;

        //如果没有就添加
        if (!dic_solder.ContainsKey(type))
        {
            dic_solder.Add(type, new List<GameObject>());
        }

        if (dic_solder[type].Count > 0)
        {
            //生成
            int index = dic_solder[type].Count - 1;
            obj = dic_solder[type][index];
            dic_solder[type].Remove(obj);
            obj.SetActive(true);
            // ResetSolder restores HP, the slider, the state flags and the idle animation before
            // the soldier is placed at pos.
            obj.GetComponent<Solider>().ResetSolder();
            obj.transform.position = pos;
            obj.transform.rotation = Quaternion.identity;
        }
        else
        {
            GameObject pre = GetPreByType(type);
            if (pre != null)
            {
                obj = GameObject.Instantiate(pre, pos, Quaternion.identity);
            }
        }
        return obj;
    }

    public GameObject Get(Summon_Type type, Vector3 pos)
    {
        GameObject obj = null;

        //如果没有就添加
        if (!dic_summon.ContainsKey(type))
        {
            dic_summon.Add(type, new List<GameObject>());
        }

        if (dic_summon[type].Count > 0)
        {
            //生成
            int index = dic_summon[type].Count - 1;
            obj = dic_summon[type][index];
            dic_summon[type].Remove(obj);
            obj.SetActive(true);
            // Summons use the same Solider component; ResetSummon also restarts the lifetime
            // coroutine, because Start does not run again on reuse.
            obj.GetComponent<Solider>().ResetSummon();
            obj.transform.position = pos;
            obj.transform.rotation = Quaternion.identity;
        }
        else
        {
            GameObject pre = GetPreByType(type);
            if (pre != null)
            {
                obj = GameObject.Instantiate(pre, pos, Quaternion.identity);
            }
        }
        return obj;
    }

    public GameObject Get(DownStone_Type type, Vector3 pos)
    {
        GameObject obj = null;

        //如果没有就添加
        if (!dic_downstone.ContainsKey(type))
        {
            dic_downstone.Add(type, new List<GameObject>());
        }

        if (dic_downstone[type].Count > 0)
        {
            //生成
            int index = dic_downstone[type].Count - 1;
            obj = dic_downstone[type][index];
            dic_downstone[type].Remove(obj);
            obj.SetActive(true);
            obj.transform.position = pos;
            // The stone's target pos lies 6 units below the spawn point, e.g. a spawn at (2, 10,
            // 0) gives (2, 4, 0). It is set in both branches so that new and reused stones get the
            // same target.
            obj.GetComponent<DownStone>().pos = pos - new Vector3(0,6f,0);
            obj.transform.rotation = Quaternion.identity;
        }
        else
        {
            GameObject pre = GetPreByType(type);
            if (pre != null)
            {
                obj = GameObject.Instantiate(pre, pos, Quaternion.identity);
                obj.GetComponent<DownStone>().pos = pos - new Vector3(0, 6f, 0);
            }
        }
        return obj;
    }



    /// <summary>
    /// Keeps go only if its type's list exists and does not already contain it. In every case go is
    /// deactivated, so returning a type that Get never created just hides the object.
    /// </summary>
    public void Add(Enemy_Type type, GameObject go)
    {
        if (dic_enemy.ContainsKey(type))
        {
            if (!dic_enemy[type].Contains(go))
            {
                dic_enemy[type].Add(go);
                // Decremented only when the enemy is newly stored, which matches the increment Get
                // made when it handed the enemy out.
                GameManager.instance.Enemynumber--;
            }
        }
        // Deactivation also runs for duplicates and for unknown types, and it leaves the list
        // unchanged in those cases.
        go.SetActive(false);
    }

    public void Add(Turret_Type type, GameObject go)
    {
        if (dic_turret.ContainsKey(type))
        {
            if (!dic_turret[type].Contains(go)){
                dic_turret[type].Add(go);
            }
        }
        go.SetActive(false);
    }

    public void Add(Bullet_Type type, GameObject go)
    {
        if (dic_bullet.ContainsKey(type))
        {
            if (!dic_bullet[type].Contains(go)){
                dic_bullet[type].Add(go);
            }
        }
        go.SetActive(false);
    }

    public void Add(Explosion_Type type , GameObject go)
    {
        if (dic_explosion.ContainsKey(type))
        {
            if (!dic_explosion[type].Contains(go))
            {
                dic_explosion[type].Add(go);
            }
        }
        go.SetActive(false);
    }
    public void Add(Solder_Type type, GameObject go)
    {
        if (dic_solder.ContainsKey(type))
        {
            if (!dic_solder[type].Contains(go))
            {
                dic_solder[type].Add(go);
            }
        }
        go.SetActive(false);
    }
    public void Add(Summon_Type type, GameObject go)
    {
        if (dic_summon.ContainsKey(type))
        {
            if (!dic_summon[type].Contains(go))
            {
                dic_summon[type].Add(go);
            }
        }
        go.SetActive(false);
    }
    public void Add(DownStone_Type type, GameObject go)
    {
        if (dic_downstone.ContainsKey(type))
        {
            if (!dic_downstone[type].Contains(go))
            {
                dic_downstone[type].Add(go);
            }
        }
        go.SetActive(false);
    }
}

/// <summary>
/// Serializable so that Unity shows it as an editable row in enemy_s. Each row pairs an enum value
/// with the prefab that Get instantiates when the pool for that value is empty.
/// </summary>
[Serializable]
public class Enemy_type
{
    public Enemy_Type type;
    public GameObject Prefabs;
}

/// <summary>
/// Same row shape for turret_s; the five classes below repeat it for their own lists.
/// </summary>
[Serializable]
public class Turret_type
{
    public Turret_Type type;
    public GameObject Prefabs;
}

[Serializable]
public class Bullet_type
{
    public Bullet_Type type;
    public GameObject Prefabs;
}

[Serializable]
public class Explosion_type
{
    public Explosion_Type type;
    public GameObject Prefabs;
}

[Serializable]
public class Solder_type
{
    public Solder_Type type;
    public GameObject Prefabs;
}

[Serializable]
public class Summon_type
{
    public Summon_Type type;
    public GameObject Prefabs;
}

[Serializable]
public class DownStone_type
{
    public DownStone_Type type;
    public GameObject Prefabs;
}
