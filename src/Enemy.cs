/*
 * Walks an enemy along its waypoints, fights the soldiers that block it, and tracks its health and
 * death. While isMove is true it heads for position[index]; past the last waypoint it calls
 * GameManager.ChangeHp and returns to the pool. While isMove is false it stands still and, if
 * isAttack is set, hits Soldiers[0] every property.rateTime seconds. An empty soldier list or a
 * dead front soldier sends it walking again through ResetP. ResetAll puts back the start-of-life
 * state set in Start, so a pooled instance can run again.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// EnemyCreate assigns these waypoints when it spawns the enemy, and they are followed in
    /// order.
    /// </summary>
    [HideInInspector]
    public Transform[] position;
    private int index = 0;
    private Transform thisPosition;
    private Transform startPosition;
    public List<GameObject> Soldiers = new List<GameObject>();
    public bool isMove = true;
    public Role property;
    public Enemy_Type Enemytype;
    [HideInInspector]
    public float nowHp;
    public int money;
    public bool isAttack;
    private float time;
    public GameObject sold;
    [HideInInspector]
    public bool isDie = false;
    private Animator animator;

    void Start()
    {
        // startPosition holds the object's own Transform, not a copied point, so it moves with the
        // enemy.
        startPosition = transform;
        thisPosition = startPosition;
        nowHp = property.HP;
        animator = GetComponent<Animator>();
        // Starting the timer at rateTime lets the first attack land on the first attacking frame.
        time = property.rateTime;
    }

    void Update()
    {
        if (isMove)
        {
            // An index past the last waypoint means the path is finished.
            if (index > position.Length - 1)
            {
                GameManager.instance.ChangeHp();
                Destroy();
                return;
            }
            Move();
        }
        else
        {
            animator.SetBool("isMove", false);
            if (Soldiers.Count < 1 && !isDie)  //如果碰到的士兵为空，并没死 怪物就继续朝着小怪_位置方向运行
            {
                ResetP();
            }
            
            if (isAttack)
            {
                animator.SetBool("isAttack", true);
                if (time >= property.rateTime)
                {
                    Attack();
                }
                time += Time.deltaTime;
            }
        }

    }
    //控制怪物移动的方向
    void Move()
    {
        transform.position = Vector2.MoveTowards(transform.position, position[index].position, property.speed * Time.deltaTime);
        // Direction is taken from the segment's start, which is the enemy itself at first and
        // later the last waypoint reached. Example: a segment from (0,0) to (0,3) gives dir (0,1),
        // which triggers the vertical animation.
        Vector2 dir = (position[index].position - thisPosition.position).normalized;
        animator.SetFloat("Y", dir.y);
        if (Mathf.Abs(dir.x) < Mathf.Abs(dir.y))
        {
            animator.SetTrigger("isY");
        }
        else
        {
            animator.SetTrigger("isX");
            // For mostly horizontal moves, a dir.x of 0.1 or less turns the sprite 180 degrees
            // about y so it faces left.
            if (dir.x <= 0.1f)
            {
               transform.rotation = Quaternion.AngleAxis(180,Vector3.up);
            }
            else
            {
                transform.rotation = Quaternion.AngleAxis(0, Vector3.up);
            }
        }

        // Within 0.2 units the waypoint counts as reached and becomes the start of the next
        // segment.
        if (Vector2.Distance(position[index].position, transform.position) <= 0.2f)
        {
            animator.SetBool("isMove", false);
            thisPosition = position[index];
            index++;
        }
    }
    //接受伤害
    public void TakeDamage(double damage)
    {
       // Damage is cut to a whole number before it is subtracted, so a 7.9 hit costs 7 hp.
       nowHp -= (int)damage;
        if (nowHp <= 0)
        {
            // Death stops both movement and attacks so Update stops acting, plays Die, and returns
            // the enemy to the pool one second later.
            isDie = true;
            property.hpSilder.value = 0;
            isMove = false;
            isAttack = false;
            GameManager.instance.ChangeMoney(-money);
            animator.SetTrigger("Die");
            Invoke("Destroy", 1.0f);
        }
        else
        {
            // The slider shows the remaining fraction: 30 of 120 hp gives 0.25.
            property.hpSilder.value = nowHp / property.HP;
        }
    }

    //碰到判断
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Soldier")
        {
            Soldiers.Add(collision.gameObject);
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Soldier")
        {
            if (!Soldiers.Contains(collision.gameObject))
                Soldiers.Add(collision.gameObject);
        }
        
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Soldier")
        {
            Soldiers.Remove(collision.gameObject);
        }
    }
    public void Attack()
    {
        if (Soldiers.Count < 1)
        {
            animator.SetBool("isAttack", false);
            time = property.rateTime;
            isMove = true;
            isAttack = false;
            return;
        }
        // A null or dead front soldier ends the fight through ResetP, which also prunes such
        // soldiers from the list.
        if (Soldiers[0] == null || Soldiers[0].GetComponent<Solider>().isDie)
        {
            ResetP();
        }
        else 
        {
            Solider sol = Soldiers[0].GetComponent<Solider>();
            // Each armor point removes 10%, so damage 20 against armor 3 deals 20 × 0.7 = 14.
            double damage = property.damage * ( 1 - 0.1f*sol.property.armor);
            sol.TakeDamage(damage);  //士兵接受伤害
            time = 0;
        }
    }
    //不断更新 碰撞到的注意者中有null者 就删除
    private void UpdateSoldier()
    {
        List<int> indexs = new List<int>();
        for (int i = 0; i < Soldiers.Count; i++)
        {
            if (Soldiers[i] == null || Soldiers[i].GetComponent<Solider>().isDie)
            {
                indexs.Add(i);
            }
        }
        for (int i = 0; i < indexs.Count; i++)
        {
            // The index is shifted by i, since each earlier removal moves later items down by one.
            Soldiers.RemoveAt(indexs[i]-i);
        }
    }
    
    //士兵换位置的方法
    public void Swap()
    {
        if (Soldiers.Count < 1)
        {
            ResetP();
            return;
        }
        // Moves the soldier held in sold to the front so it becomes the attack target. If it is
        // not in the list, the enemy resumes walking.
        int a = Soldiers.FindIndex(temp => temp == sold);
        if (a < 0)
        {
            ResetP();
            return;
        }
        GameObject soldier = Soldiers[a];
        Soldiers[a] = Soldiers[0];
        Soldiers[0] = soldier;
    }

    private void ResetP()
    {
        UpdateSoldier();
        animator.SetBool("isAttack", false);
        // time is set to rateTime so the next fight opens with an immediate attack.
        time = property.rateTime;
        isMove = true;
        isAttack = false;
    }

    //重置状态
    public void ResetAll()
    {
        index = 0;
        thisPosition = startPosition;
        nowHp = property.HP;
        property.hpSilder.value = property.hpSilder.maxValue;
        isMove = true;
        isAttack = false;
        time = property.rateTime;
        isDie = false;
        ResetAnimator();
    }
    void Destroy()
    {
        ObjcetPool.instance.Add(Enemytype, gameObject);
    }

    public void ResetAnimator()
    {
        animator.Play("Base Layer.idle");
    }
}
