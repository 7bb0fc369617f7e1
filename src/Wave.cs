/*
 * One group in a wave: EnemyCount pooled enemies of type name, spawned rate seconds apart.
 */
using System;
using UnityEngine;

[Serializable]
public class Wave
{
    public Enemy_Type name;

    public int EnemyCount;    //每一波生成的数量
    public float rate;        //每一个角色怪物的生成时间
    public float nextrate;  //每一波生成结束到下一个角色怪物生成的间隔时间;
}
