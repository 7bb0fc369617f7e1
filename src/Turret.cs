/*
 * Drives one placed turret from its TurretData. A soldier turret keeps three pooled soldiers,
 * counts the living ones each frame and revives one per Ratetime interval while any are missing.
 * Other turrets track enemies through 2D trigger callbacks and fire a pooled bullet at the first
 * tracked enemy once per interval. One timer, time, counts up toward Ratetime and is reset after
 * each revive or shot. Rally positions come from itemPosition, which the build scripts set, and
 * are spread around it by slot index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Turret : MonoBehaviour
{
    public TurretData property;//塔的数据
    float time;//计算炮台射击时间
    /// <summary>
    /// Three slots indexed by soldier position. The array is sized from solderNumber, which as a
    /// static field is set before this instance field. A null or dead slot is refilled by
    /// ResureSolder.
    /// </summary>
    [HideInInspector]
    public GameObject[] Solders=new GameObject[solderNumber];
    public GameObject solderPrafabs;//生成的部队
    readonly static int solderNumber=3;
    public Vector3 itemPosition;
    int nowSolderNumber;

    public GameObject striker1;
    public GameObject striker2;
    public GameObject magicer;
    public GameObject magicTurret;
    public GameObject attack;
    public GameObject battery;
    public GameObject posAttack;
    public List<GameObject> enemyObjects = new List<GameObject>();
    Animator animator;
    bool isSrk1 = true;//两个士兵的攻击，用于做动画
    void Awake()
    {
        animator = GetComponent<Animator>();
        // Starting the timer at Ratetime lets the first shot or revive happen without waiting a
        // full interval.
        time = property.Ratetime;//初始化开始计数器
    }
    private void Start()
    {
        if(property.type==TurretType.BinTurret)
        {
            animator.SetTrigger("Produce");
            for(int i=0; i<solderNumber;i++)
            {
                CreateSolder(i);//部队生成
            }
        }
    }
    private void Update()
    {
        if (property.type==TurretType.BinTurret)
        {
            // Living soldiers are recounted every frame. The timer advances only while at least
            // one soldier is missing.
            SubSolderNumber();
            if (nowSolderNumber < solderNumber)
            {
                if (time >= property.Ratetime)
                {
                    ResureSolder();//复活阵亡的士兵
                }
                time += Time.deltaTime;
            }
        }//士兵塔
        else if (enemyObjects.Count > 0)
        {
            // Attack runs at most once per Ratetime while enemies are tracked. If every tracked
            // enemy turns out dead, time is not reset, so the next enemy is fired at at once.
            if (time >= property.Ratetime)
            {
                Attack();//攻击
            }//产生子弹
            time += Time.deltaTime;//计算攻击时间
        }//魔法塔浇炮塔
    }

    public void ItemChange()//更改士兵的集合点
    {
        // Rebuilds the rally points from the current itemPosition and flags each soldier to move
        // again. All three slots must hold a soldier.
        for(int i=0;i<solderNumber;i++)
        {
            Assignpos(Solders[i], i);
            Solders[i].GetComponent<Solider>().isChange = true;
            Solders[i].GetComponent<Solider>().isArrivePanel = false;
        }
    }
    private void ResureSolder()//士兵复活
    {
        animator.SetTrigger("Produce");
        // Refills only the first empty or dead slot, then restarts the timer, so a squad missing
        // two soldiers needs two intervals.
        for (int i = 0; i < solderNumber; i++)
        {
            if (Solders[i]==null|| Solders[i].GetComponent<Solider>().isDie== true)
            {
                CreateSolder(i);
                break;
            }
        }
        time = 0;
    }
    int SubSolderNumber()//计算阵亡的士兵
    {
        // Example: one null slot and one dead soldier give 3 - 2 = 1.
        nowSolderNumber = solderNumber;
        for (int i = 0; i < solderNumber; i++)
        {
            if (Solders[i] == null || Solders[i].GetComponent<Solider>().isDie)
            {
                nowSolderNumber--;
            }
        }
        return nowSolderNumber;
    }
    private void Assignpos(GameObject solder,int i)//3个士兵的站队位置
    {
        // Slot 0 stands on the rally point, slot 1 at offset (0.5, -0.4) and slot 2 at (-0.5,
        // -0.4).
        if (i == 1)
        {
            solder.GetComponent<Solider>().itemposition = itemPosition + new Vector3(0.5f, -0.4f, 0f);
        }
        else if (i == 2)
        {
            solder.GetComponent<Solider>().itemposition = itemPosition + new Vector3(-0.5f, -0.4f, 0f);
        }
        else
        {
            solder.GetComponent<Solider>().itemposition = itemPosition;
        }
    }
    private void CreateSolder(int i)
    {
        GameObject solderobj = ObjcetPool.instance.Get(solderPrafabs.GetComponent<Solider>().solderType, gameObject.transform.position);//从缓存里获得一个士兵
        Assignpos(solderobj, i);
        Solders[i] = solderobj;
        // SubSolderNumber recomputes nowSolderNumber every frame, so this increment lasts only
        // until the next Update.
        nowSolderNumber++;
    }

    public void DestroySolder()
    {
        // Returns every slot to the pool. It runs before the turret is replaced on upgrade and
        // needs all three slots filled.
        for (int i = 0; i < solderNumber; i++)
        {
            ObjcetPool.instance.Add(Solders[i].GetComponent<Solider>().solderType, Solders[i]);
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Enemy")
        {
            enemyObjects.Add(collision.gameObject);
        }

    }
    private void OnTriggerStay2D(Collider2D collision)//实时
    {
        // Keeps entries unique, and re-adds any enemy missing from the list while it stays in
        // range.
        if (collision.tag == "Enemy" && !enemyObjects.Contains(collision.gameObject))//检测有没有包含负责小兵已死
        {
            enemyObjects.Add(collision.gameObject);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Enemy")
        {
            enemyObjects.Remove(collision.gameObject);
        }
    }
    private void Attack()
    {

        // Only index 0 is checked; UpdateEnemy then removes null entries and enemies flagged isDie.
        if (enemyObjects[0] == null || enemyObjects[0].GetComponent<Enemy>().isDie == true)
        {
            UpdateEnemy();
        }
        // Cleanup can leave the list empty, in which case no bullet is fired this frame.
        if (enemyObjects.Count>0)
        {
            PosBullets();
            time = 0;//归零计算，进下一次计算
        }
    }
    private void UpdateEnemy()//更新小怪
    {
        List<int> indexList = new List<int>();
        for (int i = 0; i < enemyObjects.Count; i++)
        {
            if (enemyObjects[i] == null || enemyObjects[i].GetComponent<Enemy>().isDie)
            {
                indexList.Add(i);
            }
        }
        for (int i = 0; i < indexList.Count; i++)
        {
            // Indices were collected in ascending order, so each earlier removal shifts later ones
            // down by one. Example: dead at 1 and 3 removes 1, then 3 - 1 = 2.
            enemyObjects.RemoveAt(indexList[i] - i);
        }
    }
    private void PosBullets()//生成子弹
    {
        if(property.type==TurretType.JianTurret)
        {
            // Arrow turrets alternate between the two strikers on each shot. The animator's Y
            // parameter gets the vertical offset to the target.
            if(isSrk1)
            {
                Animator anim = striker1.GetComponent<Animator>();
                anim.SetFloat("Y",(enemyObjects[0].transform.position-striker1.transform.position).y);
                anim.SetTrigger("Attack");
                CreateBullet(striker1.transform.position);
                isSrk1 = false;
            }
            else
            {
                Animator anim = striker2.GetComponent<Animator>();
                anim.SetFloat("Y", (enemyObjects[0].transform.position - striker2.transform.position).y);
                anim.SetTrigger("Attack");
                CreateBullet(striker2.transform.position);
                isSrk1 = true;
            }
        }
        else if(property.type==TurretType.MagicTurret)
        {
            Animator animM = magicer.GetComponent<Animator>();
            Animator animT = magicTurret.GetComponent<Animator>();
            Vector3 direction = enemyObjects[0].transform.position-attack.transform.position;//攻击方向
            animT.SetTrigger("Attack");
            animM.SetTrigger("Attack");
            animM.SetFloat("Y",direction.y);
            StartCoroutine(DelayTime(1f));
            CreateBullet(attack.transform.position); 
        }
        else if(property.type==TurretType.PaoTurret)
        {
            battery.GetComponent<Animator>().SetTrigger("Attack");
            StartCoroutine(DelayTime(1.4f));
            CreateBullet(posAttack.transform.position);
        }
    }
    private void CreateBullet(Vector3 pos)
    {
        Enemy enemy = enemyObjects[0].GetComponent<Enemy>();
        GameObject bulletObj = ObjcetPool.instance.Get(property.bulletType, pos);
        // The float range is damage ±4, scaled by 1 - 0.1 × armor. Example: damage 20 and armor 3
        // give 16 to 24 times 0.7, that is 11.2 to 16.8.
        bulletObj.GetComponent<Bullet>().damage = Random.Range(property.damage-4, property.damage+4) * (1f - (0.1f * enemy.property.armor));//伤害乘以一个系数，
        bulletObj.GetComponent<Bullet>().target = enemyObjects[0];//子弹的目标  
    }

    IEnumerator DelayTime(float time)
    {
        yield return new WaitForSeconds(time);
    }

}
