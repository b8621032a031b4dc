/*
 * Holds plain inspector data for run modes. Each InfoRunMode has music, parts with obstacle lists
 * and spacing, and spawn probabilities from 0 to 1.
 */
using UnityEngine;
using System;


[Serializable]
public class InfoRunPart
{
    public int length;

    public GameObject[] obstacles;
    public bool random = true;

    /// <summary>
    /// Spacing defaults to a range from 20 to 100.
    /// </summary>
    public int minSpace = 20;
    public int maxSpace = 100;
}

[Serializable]
public class InfoRunMode
{
    public string name;           // run, floating, etc
    public UIAtlas atlas;
    public string icon;
    public AudioClip bgMusic;

    public InfoRunPart[] parts;

    public int minPowerUpSpace = 150;
    public int minHazardSpace = 150;

    [Range (0, 1)]
    public float enemyProb = 0.75f;
    [Range (0, 1)]
    public float powerUpProb = 0.75f;
    [Range (0, 1)]
    public float hazardProb = 0.75f;
}

public class DataRunMode : MonoBehaviour
{
    public InfoRunMode[] infos;
}
