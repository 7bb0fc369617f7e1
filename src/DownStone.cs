/*
 * Drops a stone toward pos at speed. Within 0.1 units it spawns a DownExplosion at pos, gives that
 * explosion the stone's damage and returns itself to ObjcetPool.
 */
using UnityEngine;

public class DownStone : MonoBehaviour
{
    public float damage;
    public GameObject explosionPrefabs;
    public float speed;
    public Vector2 pos;

    // Update is called once per frame
    void Update()
    {
        Move();
    }

    void Move()
    {
        transform.position = Vector2.MoveTowards(transform.position, pos, speed * Time.deltaTime);
        if (Vector2.Distance(transform.position,pos) <= 0.1f)
        {
            ObjcetPool.instance.Get(Explosion_Type.DownExplosion, pos).GetComponent<StoneExplosion>().damage = damage;
            ObjcetPool.instance.Add(DownStone_Type.Stone, gameObject);
        }
    }
}
