/*
 * Returns a shell explosion to ObjcetPool once layer 0 of its Animator reaches normalizedTime 1.
 */
using UnityEngine;

public class BulletExplosion : MonoBehaviour
{
    private Animator animator;

    private void Start()
    {
        animator = gameObject.GetComponent<Animator>();
    }

    private void Update()
    {
        if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            ObjcetPool.instance.Add(Explosion_Type.PaoExplosion, gameObject);
        }
    }


}
