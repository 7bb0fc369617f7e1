/*
 * Moves a projectile toward its target enemy each frame, deals damage when close enough and then
 * returns itself to ObjcetPool. The turret type sets the flight: MagicTurret shots move straight,
 * while JianTurret and PaoTurret shots steer along a curve through Arc. PaoTurret shells keep
 * every Enemy-tagged collider inside their trigger in Enemys and damage all of them at once,
 * spawning an explosion. target must be assigned before Start, which reads its position.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [HideInInspector]
    public GameObject target;
    [HideInInspector]
    public float damage;

    /// <summary>
    /// Enemies now inside this shell's trigger. The list is filled only for PaoTurret shells and is
    /// used for their area damage.
    /// </summary>
    private List<GameObject> Enemys = new List<GameObject>();

    public TurretType type;
    public Bullet_Type bulletType;
    public float bulletSpeed;
    private Vector3 moveDir;
    private float targetAngle;
    private float circleAngle;
    private Vector3 startpos;
    private Vector3 dir;

    private void Start()
    {
        startpos = transform.position;
        // Start runs once for the component, so dir records the launch direction. Only the sign of
        // its x is used, to mirror the JianTurret curve.
        dir = target.transform.position - startpos;
    }

    private void Update()
    {
        // A missing or dead target ends the flight at once, and the bullet goes back to the pool
        // without dealing damage.
        if (target == null || target.GetComponent<Enemy>().isDie)
        {
            DestroyBullet();
            return;
        }
        BulletMove();
    }

    //子弹跟踪方式功能
    void BulletMove()
    {
        if (type == TurretType.MagicTurret)
        {
            transform.position = Vector2.MoveTowards(transform.position, target.transform.position, bulletSpeed * Time.deltaTime);
            // The hit radius grows for the curved shots: 0.2 for magic, 0.5 for arrows and 0.8 for
            // shells.
            DistanceIF(0.2f);
        }
        else if (type == TurretType.JianTurret)       //弓箭塔类型的子弹、
        {
            // Vector2.Angle gives the unsigned angle, 0 to 180 degrees, between the two positions
            // taken as vectors from the world origin. It is negated when the launch went leftward,
            // so the arc bows the other way.
            circleAngle = Vector2.Angle(transform.position, target.transform.position);
            if (dir.x < 0)
            {
                circleAngle = -circleAngle;
            }
            Arc();
            DistanceIF(0.5f);
        }
        else if (type == TurretType.PaoTurret)
        {
            // Shells always fly 45 degrees off the direct line.
            circleAngle = 45;
            Arc();
            DistanceIF(0.8f);
        }
    }

    //控制两者目标之间的距离 来对伤害对象进行伤害
    void DistanceIF(float cha)
    {
        // Within cha units, single-target shots hit only their target, while shells hit every
        // enemy in Enemys. If a shell arrives while Enemys is empty, nothing happens this frame
        // and it keeps flying.
        if (Vector2.Distance(target.transform.position, transform.position) <= cha)
        {
            if (type != TurretType.PaoTurret)
            {
                target.GetComponent<Enemy>().TakeDamage(damage);
                DestroyBullet();
            }
            else
            {
                if (Enemys.Count > 0)
                {
                    for (int i = 0; i < Enemys.Count; i++)
                    {
                        if (Enemys[i] == null)
                        {
                            UpdateEnemy();
                            // Nulls are purged; the entries before i were live and stay in place, so
                            // the loop goes on from the entry now at i.
                            i--;
                            continue;
                        }
                        Enemys[i].GetComponent<Enemy>().TakeDamage(damage);
                    }
                    ObjcetPool.instance.Get(Explosion_Type.PaoExplosion, transform.position);
                    DestroyBullet();
                }
            }
        }
    }

    void Arc()
    {
        moveDir = target.transform.position - transform.position;   // 目标位置 - 这个游戏对象的位置
        // Atan2(x, y) measures the heading from +y, and subtracting it from 360 gives a z rotation
        // that points local up at the target. Example: a target straight to the right gives
        // moveDir (1,0), Atan2 = 90 and targetAngle = 270, which turns up to +x.
        targetAngle = 360 - Mathf.Atan2(moveDir.x, moveDir.y) * Mathf.Rad2Deg;
        transform.eulerAngles = new Vector3(0, 0, targetAngle);
        // circleAngle turns the heading counterclockwise off the direct line. Because the heading
        // is recomputed every frame, the bullet bends toward the target as it closes.
        transform.rotation = transform.rotation * Quaternion.Euler(0, 0, circleAngle);
        transform.Translate(Time.deltaTime * bulletSpeed * Vector3.up);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Enemy" && type == TurretType.PaoTurret)
        {
            Enemys.Add(collision.gameObject);
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Enemy" && type == TurretType.PaoTurret)
        {
            // Stay also catches enemies that Enter did not add, and Contains keeps each one listed
            // once here.
            if (!Enemys.Contains(collision.gameObject))
            {
                Enemys.Add(collision.gameObject);
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Enemy" && type == TurretType.PaoTurret)
        {
            Enemys.Remove(collision.gameObject);
        }
    }
    //更新伤害怪物
    private void UpdateEnemy()
    {
        List<int> indexs = new List<int>();
        for (int i = 0; i < Enemys.Count; i++)
        {
            if (Enemys[i] == null)
            {
                indexs.Add(i);
            }
        }
        for (int i = 0; i < indexs.Count; i++)
        {
            // Each earlier removal shifts later items down by one, so the i-th recorded index is
            // reduced by i. Example: nulls at 1 and 3 remove index 1, then 3 − 1 = 2.
            Enemys.RemoveAt(indexs[i] - i);
        }
    }

    void DestroyBullet()
    {
        // Bullets are recycled: the object goes back to ObjcetPool under bulletType instead of
        // being destroyed.
        ObjcetPool.instance.Add(bulletType, gameObject);
    }
}
