using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public interface IHasInfoPanelData {
    InfoPanelData GetInfoPanelData();
}

/// <summary>
/// NONE is -1 so the first real kind, MINE, gets zero.
/// </summary>
public enum EntityType {
    NONE = -1,
    MINE,
    STRUCTURE
}
