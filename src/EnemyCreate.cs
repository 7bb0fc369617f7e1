/*
 * Spawns enemies wave by wave from ObjcetPool at startposition and gives each one the RootPoint
 * path. While isOne is true, only an isStart request launches a wave. Once isOne is cleared, time
 * counts up to the current wave's timeRates, then nowLevel advances, GameManager's wave counter
 * updates and the next frame starts CreateEnemy for that wave.
 */
using System.Collections;
using UnityEngine;

public class EnemyCreate : MonoBehaviour
{
    public WaveAll[] waveAlls;//取出enemyPrafabs
    public Transform startposition;//起始点的地址
    public RootPoint root;
    private int nowLevel = 0;//走完一波关卡累加
    private float nowLevelTime;//到下一波的时间
    public bool isStart = false;
    public bool isOne = true;

    //计时器
    float time;

    private void Start()
    {
        nowLevelTime = waveAlls[nowLevel].timeRates;
    }

    private void Update()
    {
        if(nowLevel >= waveAlls.Length)
        {
            return;
        }

        // Advancing and launching take separate frames. If the wave just passed was the last, the
        // guard above returns before any launch.
        if (time >= nowLevelTime && !isOne)
        {
            time = 0;
            nowLevel++;
            GameManager.instance.nowLevel = nowLevel;
            GameManager.instance.nowLevelText.text = nowLevel + "/" + GameManager.instance.levelNumber;
            if (nowLevel < waveAlls.Length)
            {
                nowLevelTime = waveAlls[nowLevel].timeRates;
            }
            isStart = true;
        }
        else if(isStart == true)
        {
            StartCoroutine(CreateEnemy(waveAlls[nowLevel]));
            isStart = false;
        }
        else if(!isOne)
        {
            time += Time.deltaTime;
        }
    }

    IEnumerator CreateEnemy(WaveAll waveAll)
    {
        foreach (Wave wave in waveAll.enemyPrafabs)
        {
             for(int i = 0; i < wave.EnemyCount; i++)
            {
                ObjcetPool.instance.Get(wave.name, startposition.position).GetComponent<Enemy>().position = root.GetComponent<RootPoint>().position;
                // There is no wait after a group's last enemy; nextrate is waited instead.
                if(i != wave.EnemyCount - 1)
                {
                    yield return new WaitForSeconds(wave.rate);
                }
            }
            yield return new WaitForSeconds(wave.nextrate);
        }
    }
}
