/*
 * Logs an error when it wakes and does nothing else.
 */
using UnityEngine;


public class LevelBootup : MonoBehaviour 
{
    void Awake()
    {
        Debug.LogError("ALEX: deprecated");    
    }
}
