/*
 * Asset data for one upgrade. desc is a format string that UpgradeButton fills from
 * entitiesToReference, while GetInfoPanelData shows shortDesc in cyan with the upgrade's sprite.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/UpgradeData")]
public class UpgradeSO : AbstractHasInfoSO
{
	public string upgradeName;
	[Multiline] public string desc;
	[Tooltip("Short description like \"Lasts for 5 turns.\" or \"Usable twice per round.\"")]
	public string limitDesc; 
	[Multiline] public string shortDesc;
	public Sprite sprite;
	public List<EntitySO> entitiesToReference;
	// Specific upgrade values
	public int probesToAdd;
	public override InfoPanelData GetInfoPanelData()
	{
		return new InfoPanelData(upgradeName, shortDesc, "", sprite, Color.cyan);
	}
}
