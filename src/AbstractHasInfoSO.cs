/*
 * Base ScriptableObject for assets that supply data to the info panel; each subclass builds that
 * data itself.
 */
using UnityEngine;

public abstract class AbstractHasInfoSO : ScriptableObject, IHasInfoPanelData
{
    public abstract InfoPanelData GetInfoPanelData();
}
