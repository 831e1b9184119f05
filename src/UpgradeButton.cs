/*
 * Displays one upgrade offer and, on click, asks its UpgradeMenu to grant that upgrade.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UpgradeButton : MonoBehaviour
{
	[SerializeField] private Image image;
	[SerializeField] private TextMeshProUGUI title;
	[SerializeField] private TextMeshProUGUI limitDesc;
	[SerializeField] private TextMeshProUGUI desc;

	private UpgradeMenu upgradeMenu;
	private UpgradeSO upgradeSO;

	public UpgradeButton Init(UpgradeMenu upgradeMenu)
	{
		this.upgradeMenu = upgradeMenu;
		// The listener reads upgradeSO when clicked, so it grants whatever SetUpgradeSO set last.
		// Init returns the button so SetUpgradeSO can be chained.
		GetComponent<Button>().onClick.AddListener(() => { this.upgradeMenu.ObtainUpgrade(upgradeSO);});
		return this;
	}
	public void SetUpgradeSO(UpgradeSO newSO)
	{
		upgradeSO = newSO;

		if (upgradeSO.sprite != null) { 
			image.sprite = upgradeSO.sprite;
		}
		title.text = upgradeSO.upgradeName;
		limitDesc.text = upgradeSO.limitDesc;

		SetDescText();
	}

	public void SetDescText()
	{
		if (upgradeSO.entitiesToReference != null && upgradeSO.entitiesToReference.Count > 0)
		{
			// desc is treated as a format string: with two referenced entities, {0} and {1} become
			// their plural fancy names.
			desc.text = string.Format(upgradeSO.desc, upgradeSO.entitiesToReference.Select(e => e.GetFancyNamePlural()).ToArray());
		}
		else
		{
			desc.text = upgradeSO.desc;
		}
	}
}
