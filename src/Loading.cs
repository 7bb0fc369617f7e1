/*
 * Gobel keeps static values shared across scenes: the scene Loading should open, the first-start
 * flag and the save slot. Loading reads Gobel.isLoading and starts an async load of Map or
 * Gameplay with activation held back. It advances a slider one percent per frame toward the load
 * progress and lets the scene activate only once the bar reaches 100.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Gobel
{
    //1.设置场景跳转判断添加
    public static string isLoading = "";
    //2.第一次开始游戏
    public static bool isFirst = true;
    //3.读档存档
    public static int index = 1;   //用作存档路径之用
    //4.播放系统声音
    public static void SoundPlay(AudioSource Sound, AudioClip audioClip)
    {
        Sound.clip = audioClip;
        Sound.Play();
    }
}

public class Loading : MonoBehaviour
{
    private Slider slider;
    private float curretProgress;
    private float targetProgress;
    public GameObject mapLoading;
    public GameObject LevelLoading;
    private AsyncOperation asyncOperation;
    void Start()
    {
        slider = GameObject.Find("Loading").GetComponent<Slider>();
        curretProgress = 0;
        targetProgress = 0;
        if(Gobel.isLoading == "Map")
        {
            mapLoading.SetActive(true);
            asyncOperation = SceneManager.LoadSceneAsync("Map");
        }
        else if(Gobel.isLoading == "Level")
        {
            LevelLoading.SetActive(true);
            asyncOperation = SceneManager.LoadSceneAsync("Gameplay");
        }
        
        StartCoroutine(LoadingScene());
    }

    IEnumerator LoadingScene()
    {
        asyncOperation.allowSceneActivation = false;
        // Unity holds progress at 0.9 while allowSceneActivation is false, so 0.9 means loaded and
        // waiting.
        while (asyncOperation.progress < 0.9f)
        {
            targetProgress = asyncOperation.progress * 100;
            yield return LoadProgress();
        }
        targetProgress = 100;
        yield return LoadProgress();
        asyncOperation.allowSceneActivation = true;
    }

    IEnumerator<WaitForEndOfFrame> LoadProgress()
    {
        while (curretProgress < targetProgress)
        {
            // The bar moves one percent per frame, so it takes at least 100 frames in all.
            ++curretProgress;
            slider.value = curretProgress / 100;
            yield return new WaitForEndOfFrame();
        }
    }
}
