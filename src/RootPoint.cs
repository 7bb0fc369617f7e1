/*
 * Copies this object's children, in hierarchy order, into position during Awake to form an enemy
 * path.
 */
using UnityEngine;

public class RootPoint : MonoBehaviour
{
    //生成的一条路线的坐标集合
    public Transform[] position;

    private void Awake()
    {
        //新生成好的路径点
        position = new Transform[transform.childCount];
        for (int i = 0; i < position.Length; i++)
        {
            //获取沿着路线生成的子对象
            position[i] = transform.GetChild(i);
        }
    }
}
