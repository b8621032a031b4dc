/*
 * Lists power-up prefabs with their duration, frequency and mode. InfoPowerUp converts to bool, so
 * an entry tests true only when its prefab is set.
 */
using System;
using UnityEngine;

using LORVINEX;

[Serializable]
public class InfoPowerUp
{
    public GameObject obj;
    public bool use = true;
    public float duration = 10f;
    public int frequency = 10;
    public Mode mode = Mode.Run;

    public static implicit operator bool (InfoPowerUp x)
    {
        // Unity's overloaded == also treats a destroyed object as null here.
        if (x.obj == null)
            return false;
        
        return true;
    }
}

public class DataPowerUp : MonoBehaviour
{
    public InfoPowerUp[] infos;
}
