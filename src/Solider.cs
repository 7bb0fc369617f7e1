/*
 * Controls a soldier or summon unit. Trigger callbacks collect Enemy-tagged objects into
 * enemyObjects. Each frame Update either walks the unit to itemposition, moves it toward the enemy
 * at index 0 or attacks once time reaches property.rateTime. Intercept claims an enemy by stopping
 * it, going by that enemy's Soldiers list. Death and the summon lifetime hand the object back to
 * ObjcetPool, which calls ResetSolder or ResetSummon when it reuses it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Solider : MonoBehaviour
{
    /// <summary>
    /// property.type decides the behaviour: Soldier units walk back to itemposition, and Summon
    /// units run a timed lifetime.
    /// </summary>
    public Role property;

    [HideInInspector]
    public float nowHp;

    /// <summary>
    /// True once this unit has stopped an enemy. UpdateEnemy, FromReset and a rally change clear it
    /// so that Intercept is tried again.
    /// </summary>
    public bool isIntercept;
    public bool isDie;//是否死亡
    public Summon_Type summonType;
    public Vector3 itemposition;//设置点
    /// <summary>
    /// When true and no enemies are tracked, Update walks to itemposition and clears it together
    /// with isIntercept.
    /// </summary>
    public bool isChange;
    public Solder_Type solderType;


    /// <summary>
    /// Seconds since the last attack. It is compared against property.rateTime, set to 0 by Attack
    /// and set to rateTime by FromReset.
    /// </summary>
    private double time = 1; // 攻击间隔时间
    private float distance; //相对距离
    /// <summary>
    /// Seconds a summon lives before its Away animation and its return to the pool.
    /// </summary>
    private float disapperTime = 20;//召唤物消失时间
    [HideInInspector]
    public bool isArrive; //是否靠近
    [HideInInspector]
    public bool isArrivePanel;//是否在设置点

    public Animator animator;

    /// <summary>
    /// Enemies in trigger range; index 0 is always the current target.
    /// </summary>
    public List<GameObject> enemyObjects = new List<GameObject>(); //碰到的怪物集合


    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        // Start runs only on the first spawn; on reuse, ResetSolder or ResetSummon does this work.
        nowHp = property.HP;
        if(property.type==Species.Summon)
        {
            StartCoroutine(Disapper());
        }
        else
        {
            animator.SetBool("isArrive", false);
        }
    }

    void Update()
    {
        // A soldier with a pending rally change and no enemies drops its interception and heads
        // for the new point.
        if (property.type == Species.Soldier && isChange && enemyObjects.Count == 0 && !isArrivePanel)
        {
            MoveItem(itemposition);
            isIntercept = false;
            isChange = false;
        }
        else if (property.type == Species.Soldier && enemyObjects.Count == 0 && !isArrivePanel)
        {
            // Summons never take these walking branches, because both require Species.Soldier.
            MoveItem(itemposition);
        }
        else if (enemyObjects.Count>0)
        {
            //判空
            if (enemyObjects[0] == null||enemyObjects[0].GetComponent<Enemy>().isDie)
            {
                //更新怪物
                UpdateEnemy();
                // If every tracked enemy was dead or destroyed, attack state and isArrivePanel are
                // cleared so the soldier walks back to itemposition next frame.
                if (enemyObjects.Count < 1)
                {
                    FromReset();
                    isArrivePanel = false;
                    return;
                }
                if (!isIntercept)
                {
                    Intercept();
                }
                return;
            }
            // Approaches until Move reports it is within range, then attacks whenever the cooldown
            // has elapsed and this unit is alive.
            if (!isArrive)
            {
                Move(enemyObjects[0].transform.position);
            }
            else if (time >= property.rateTime && !isDie)
            {
                Attack();
            }
        }
        else
        {
            FromReset();
        }
        // Skipped only on the early returns above, so the cooldown keeps counting otherwise.
        time += Time.deltaTime;
    }

    /// <summary>
    /// 当敌人进入
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The first enemy to enter becomes the target at index 0.
        if(collision.tag == "Enemy")
        {
            enemyObjects.Add(collision.gameObject);
            animator.SetBool("isEnemy", true);
            if (!isIntercept)
            {
                Intercept();
            }
        }
    }

    /// <summary>
    /// 敌人靠近中
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Enemy")
        {
            // Re-adds overlapping enemies that were purged from the list, and keeps retrying
            // Intercept each physics step until it succeeds.
            if (!(enemyObjects.Contains(collision.gameObject)))
            {
                enemyObjects.Add(collision.gameObject);
                animator.SetBool("isEnemy", true);
            }
            if (!isIntercept)
            {
                Intercept();
            }
        }
    }

    /// <summary>
    /// 敌人离开
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Enemy")
        {
            enemyObjects.Remove(collision.gameObject);
        }
    }

    /// <summary>
    /// 移动
    /// </summary>
    private void Move(Vector2 pos)
    {
        animator.SetBool("isArrive", false);
        transform.position = Vector2.MoveTowards(transform.position, pos, property.speed * Time.deltaTime);
        distance = Vector2.Distance(pos, transform.position);
        // 0.4 units counts as melee range, and the target's isAttack flag is set on arrival.
        if (distance <= 0.4f)
        {
            animator.SetBool("isArrive", true);
            isArrive = true;
            enemyObjects[0].GetComponent<Enemy>().isAttack = true;
        }
        else
        {
            isArrive = false;
        }
    }

    /// <summary>
    /// 怪物是不是被拦截
    /// </summary>
    private void Intercept()
    {
        if (enemyObjects.Count > 0)
        {
            Enemy enemy = enemyObjects[0].GetComponent<Enemy>();
            // An enemy can be intercepted only once its Soldiers list is non-empty, and only the
            // soldier at index 0 of that list stops it directly.
            if (enemy.Soldiers.Count > 0)
            {
                if (enemy.Soldiers[0] == gameObject)
                {
                    enemy.isMove = false;
                    isIntercept = true;
                }
                else if (enemyObjects.Count > 1)
                {
                    // Otherwise the unit looks for another enemy that is still moving, stops it,
                    // swaps it into slot 0 as its own target, and passes itself to the first enemy
                    // through sold and Swap.
                    for (int i = 0; i < enemyObjects.Count; i++)
                    {
                        if (enemyObjects[i] == null || enemyObjects[i].GetComponent<Enemy>().isDie)
                        {
                            UpdateEnemy();
                        }
                        else if (enemyObjects[i].GetComponent<Enemy>().isMove)
                        {
                            enemyObjects[i].GetComponent<Enemy>().isMove = false;
                            isIntercept = true;
                            GameObject go = enemyObjects[i];
                            enemyObjects[i] = enemyObjects[0];
                            enemyObjects[0] = go;
                            enemy.sold = gameObject;
                            enemy.Swap();
                            return;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 攻击
    /// </summary>
    private void Attack()
    {
        //判空
        if (enemyObjects[0] == null || enemyObjects[0].GetComponent<Enemy>().isDie)
        {
            //更新怪物
            UpdateEnemy();
        }
        if (enemyObjects.Count < 1)
        {
            FromReset();
            isArrivePanel = false;
            return;
        }
        if (!isIntercept)
        {
            Intercept();
        }
        Enemy temp = enemyObjects[0].GetComponent<Enemy>();
        // Damage is a random value in [damage-3, damage+5], scaled down by 10% per armor point.
        // For example, damage 10 and armor 2 give a value between 7 and 15 times 0.8, which is 5.6
        // to 12.
        double attack = UnityEngine.Random.Range(property.damage - 3, property.damage + 5) * (1 - (0.1f * temp.property.armor));
        temp.TakeDamage(attack);
        time = 0;
    }
    /// <summary>
    /// 更新怪物
    /// </summary>
    private void UpdateEnemy()
    {
        List<int> indexList = new List<int>();
        for (int i = 0; i < enemyObjects.Count; i++)
        {
            if (enemyObjects[i] == null || enemyObjects[i].GetComponent<Enemy>().isDie)
            {
                indexList.Add(i);
            }
        }

        // Indexes are collected in ascending order, and each earlier removal shifts the later ones
        // left by one. For example, [1, 3] removes index 1 and then index 3-1=2.
        for (int i = 0; i < indexList.Count; i++)
        {
            enemyObjects.RemoveAt(indexList[i] - i);
        }
        // Clearing isArrive and isIntercept forces the unit to approach and claim whatever enemy
        // is now at index 0.
        animator.SetBool("isArrive", false);
        isIntercept = false;
        isArrive = false;
    }
    /// <summary>
    /// 受到伤害
    /// </summary>
    public void TakeDamage(double damage)
    {
        // Damage is truncated before it is subtracted, so 7.9 removes 7 HP. The slider shows
        // nowHp/HP, e.g. 60/100 = 0.6.
        nowHp -= (int)damage;
        if (nowHp <= 0)
        {
            property.hpSilder.value = 0;
            animator.SetTrigger("Die");
            isDie = true;
            if(property.type == Species.Summon)
            {
                // Invoke finds the method by its name string, so renaming DestroySummon or
                // DestroySolder breaks these delayed returns without a compile error.
                Invoke("DestroySummon", 0.5f);
            }
            if(property.type == Species.Soldier)
            {
                Invoke("DestroySolder", 1f);
            }
        }
        else
        {
            property.hpSilder.value = nowHp / property.HP;
        }
    }

    /// <summary>
    /// 召唤物消散
    /// </summary>
    private IEnumerator Disapper()
    {
        // After 20 seconds the Away animation starts, and the unit returns to the pool one second
        // later.
        yield return new WaitForSeconds(disapperTime);
        animator.SetTrigger("Away");
        Invoke("DestroySummon", 1f);
    }

    /// <summary>
    /// 移动到指定位置
    /// </summary>
    public void MoveItem(Vector2 pos)
    {
        animator.SetBool("isArrive", false);
        transform.position = Vector2.MoveTowards(transform.position, pos, property.speed * Time.deltaTime);
        distance = Vector2.Distance(pos, transform.position);
        if(distance <= 0.1f)
        {
            isArrivePanel = true;
            animator.SetBool("isArrive", true);
            animator.SetBool("isEnemy", false);
            isArrive = false;
        }
    }

    /// <summary>
    /// 重置士兵数据
    /// </summary>
    public void ResetSolder()
    {
        nowHp = property.HP;
        property.hpSilder.value = 1;
        isIntercept = false;
        isArrive = false;
        isDie = false;
        isArrivePanel = false;
        // ResetSolder also clears isArrivePanel, so a reused soldier walks to its rally point
        // again.
        ResetAnimator();
    }
    /// <summary>
    /// 重置召唤物数据
    /// </summary>
    public void ResetSummon()
    {
        nowHp = property.HP;
        property.hpSilder.value = 1;
        isIntercept = false;
        isArrive = false;
        isDie = false;
        ResetAnimator();
        StartCoroutine(Disapper());
    }

    /// <summary>
    /// 士兵回收
    /// </summary>
    private void DestroySolder()
    {
        // The object goes back under solderType, which has to match the key the pool handed it out
        // under, or the object is only hidden.
        ObjcetPool.instance.Add(solderType, gameObject);

    }
    /// <summary>
    /// 召唤物回收
    /// </summary>
    private void DestroySummon()
    {
        ObjcetPool.instance.Add(summonType, gameObject);
    }

    /// <summary>
    /// 重置动画
    /// </summary>
    private void ResetAnimator()
    {
        // Jumps straight to the idle state so a recycled unit does not resume its Die or Away
        // animation.
        animator.Play("Base Layer.idle");
    }

    private void FromReset()
    {
        // Setting time to rateTime lets the next attack fire as soon as a new target is reached.
        time = property.rateTime;
        animator.SetBool("isEnemy", false);
        animator.SetBool("isArrive", true);
        isIntercept = false;
    }
}
