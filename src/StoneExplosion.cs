/*
 * Explosion that damages each Enemy-tagged collider entering its trigger. Once time reaches 1
 * second, it returns itself to the pool as DownExplosion, and the pool replays it on reuse through
 * ResetAnimation.
 */
using UnityEngine;

public class StoneExplosion : MonoBehaviour
{
    public float damage;
    private float time = 0;
    private Animator animator;

    private void Start()
    {
        animator = gameObject.GetComponent<Animator>();
        animator.SetTrigger("Explosion");
    }

    private void Update()
    {
        if (time >= 1)
        {
            // Add deactivates the object, so Update stops running after this first return.
            ObjcetPool.instance.Add(Explosion_Type.DownExplosion, gameObject);
        }
        time += Time.deltaTime;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Enemy")
        {
            collision.GetComponent<Enemy>().TakeDamage(damage);
        }
    }

    public void ResetAnimation()
    {
        animator.SetTrigger("Explosion");
        // Resetting time gives the reused explosion another full second before it returns to the
        // pool.
        time = 0;
    }
}
