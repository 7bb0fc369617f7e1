/*
 * A MonoBehaviour whose Start and Update methods are empty and do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIselfManager : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
