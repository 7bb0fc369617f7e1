/*
 * Plain holder for an array of path point Transforms, with no behaviour.
 */
using UnityEngine;

public class RoadPosition
{
    //记录所有点的坐标
    public Transform[] pointPositions;
}
