/*
 * Serializable settings for one radar effect: an amount, an optional special colour, character and
 * priority, a flag for reduction by advanced radar, and an info panel exposed only through its
 * getter.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class RadarData
{
    public int amount;
    public Color specialColor = Color.white;
    public string specialCharacter;
    public int specialPriority;
    public bool reducedByAdvRadar;

    [SerializeField]
    private InfoPanelData specialInfoData;

    public InfoPanelData GetSpecialInfoData()
    {
        return specialInfoData;
    }
}
