/*
 * One wave's groups in spawn order, plus the delay EnemyCreate counts before the next wave.
 */
using System;
using UnityEngine;

[Serializable]
public class WaveAll
{
    public Wave[] enemyPrafabs;
    public float timeRates;     //到下一波的间隔时间，
}
