/*
 * Lets implementers supply an InfoPanelData instance through a single getter method.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public interface IHasInfoPanelData {
    InfoPanelData GetInfoPanelData();
}
