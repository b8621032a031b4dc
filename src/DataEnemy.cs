/*
 * Enemy spawn entries held on a component: prefab, land or air type, minimum spawn distance,
 * themes, flags, prize and player level.
 */
using System;
using UnityEngine;
using LORVINEX;

[Serializable]
public class InfoEnemy
{
    public enum Type
    {
        Land,
        Air
    }
    public GameObject obj;

    public Type type;
    [Tooltip("spawn enemy only after player has reached this distance")]
    public int minDistance;

    public string themes;
    public bool use = true;
    public bool canJumpOver = true;

    public PrizeData prize = new PrizeData();

    public int playerLevel = 1;

    /// <summary>
    /// Lets an InfoEnemy be tested as a bool, true only when obj is set; a null InfoEnemy itself
    /// throws NullReferenceException here.
    /// </summary>
    public static implicit operator bool(InfoEnemy x)
    {
        if (x.obj == null)
            return false;
        return true;
    }
}

public class DataEnemy : MonoBehaviour
{
    public InfoEnemy[] infos;
}
