/*
 * Instantiates the Resources prefab named by the PlayerPrefs key nowLevel.
 */
using UnityEngine;

public class LevelLoading : MonoBehaviour
{
    private void Awake()
    {
        Instantiate(Resources.Load(PlayerPrefs.GetString("nowLevel")));
    }
}
