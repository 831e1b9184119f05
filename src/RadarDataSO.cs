/*
 * Asset wrapper that lets one RadarData be created from the Unity menu and shared.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/RadarData")]
public class RadarDataSO : ScriptableObject
{
    public RadarData radarEffect;
}
