/*
 * Restores a level button on the map from PlayerPrefs, reading its stars from "Level"+thisLevel
 * and its state from "Level"+thisLevel+"isComplete". State 1 means the level was just won:
 * ShowStarA reveals the stars, road points and next level one per second, and the state becomes 2.
 * State 2 shows them all at once through ShowStar, and state 0 shows nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    //这两张图有一张不亮证明没拿到，有两张不亮证明没完成，全亮证明完成
    public GameObject[] starSetActive;  // 点击关卡时右侧带出的守关难度
    public int thisLevel;               //关卡按钮的此时
    public int starnumber = 0;          //这个关卡拿到的星级数量    
    public Sprite Map;                  //地图预览图片
    public string descirpt;             //关卡描述
    public string nameLevel;            //关卡地名
    public bool isHeroGameMode = false;    //奖章-英雄模式
    public bool isStellGameMode = false;   //奖章-肥钢模式
    public GameObject nextLevel;        //此时关卡胜利后显示后续关卡当前关卡
    public GameObject PointRoad;        //判断此关卡胜利后点亮路线
    private int RoadPointCount;         //路线点组合数量

    public void Start()
    {
        if (PointRoad != null)
        {
            // Counted once here; both reveal routines light that many children of PointRoad.
            RoadPointCount = PointRoad.transform.childCount;
        }

        starnumber = PlayerPrefs.GetInt("Level" + thisLevel.ToString(), 0);
        if (PlayerPrefs.GetInt("Level" + thisLevel.ToString() + "isComplete", 0) == 1)
        {
            StartCoroutine(ShowStarA());
            // The state is written as 2 right away, so the animated reveal plays only on the first
            // map visit after a win.
            PlayerPrefs.SetInt("Level" + thisLevel.ToString() + "isComplete", 2);
        }
        else if (PlayerPrefs.GetInt("Level" + thisLevel.ToString() + "isComplete", 0) == 2)
        {
            ShowStar();
        }
    }

    void ShowStar()
    {
        // starnumber must not exceed starSetActive.Length. Stars are lit in order from index 0.
        for (int i = 0; i < starnumber; i++)
        {
            starSetActive[i].SetActive(true);
        }
        if (PointRoad != null)
        {
            for (int i = 0; i < RoadPointCount; i++)
            {
                PointRoad.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        if (nextLevel != null)
        {
            nextLevel.SetActive(true);
        }
    }

    IEnumerator ShowStarA()
    {
        for (int i = 0; i < starnumber; i++)
        {
            starSetActive[i].SetActive(true);
            // One second passes between stars, then one between road points.
            yield return new WaitForSeconds(1.0f);
        }
        if (PointRoad != null)
        {
            for (int i = 0; i < RoadPointCount; i++)
            {
                PointRoad.transform.GetChild(i).gameObject.SetActive(true);
                yield return new WaitForSeconds(1.0f);
            }
        }
        if (nextLevel != null)
        {
            nextLevel.SetActive(true);
        }
    }
}
