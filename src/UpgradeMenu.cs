/*
 * Shows the start-of-level screen with the level's info panel and upgrade buttons, or skips
 * straight to the level. Clicking an upgrade grants it through GameManager. That path and the skip
 * path both close the menu, destroying the spawned children, before GameManager starts the level.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeMenu : MonoBehaviour, IService
{
	[SerializeField] private Transform canvasTransform;
	[SerializeField] private Transform infoPanelHolder;
	[SerializeField] private Transform upgradeHolder;
	[SerializeField] private Transform upgradePrefab;


	public void Awake()
	{
		
	}
	public void OpenStartOfLevelMenu(RunData runData)
	{
		if (runData.ShouldShowStartOfLevelMenu())
		{
			SetVisible(true);
			CreateInfoPanel(runData.GetCurrentLevel());
			CreateUpgradeOptions(runData);
		} else
		{
			StartNextLevel();
		}
	}
	private void CreateInfoPanel(Level level)
	{
		if (level != null && level.infoPanel != null)
		{
			Instantiate(level.infoPanel, infoPanelHolder);
		}
	}
	private void CreateUpgradeOptions(RunData runData)
	{
		if (runData.GetCurrentLevel() != null &&
			runData.GetCurrentLevel().hasUpgrades &&
			runData.GetCurrentUpgradePool().Count > 0)
		{
			List<UpgradeSO> currentUpgradePool = runData.GetCurrentUpgradePool();
			// Up to three offers are shown. If the pool holds only two, the third pass adds
			// nothing.
			int upgradesToShow = 3;
			for (int i = 0; i < upgradesToShow; i++)
			{
				if (currentUpgradePool.Count > 0)
				{
					UpgradeButton upgradeButton = Instantiate(upgradePrefab, upgradeHolder).GetComponent<UpgradeButton>();
					UpgradeSO upgradeToAdd;
					// Upgrades already stored in cShopUpgrades are reused by position; otherwise
					// one is drawn at random from the pool.
					if (runData.cShopUpgrades != null && runData.cShopUpgrades.Count > i)
					{
						upgradeToAdd = runData.cShopUpgrades[i];
					}
					else
					{
						upgradeToAdd = currentUpgradePool[UnityEngine.Random.Range(0, currentUpgradePool.Count)];
					}
					upgradeButton.Init(this).SetUpgradeSO(upgradeToAdd);
					// Removing the pick from the pool list keeps later random draws in this loop
					// from repeating it.
					currentUpgradePool.Remove(upgradeToAdd);
					runData.cShopUpgrades.Add(upgradeToAdd);
				} 
			}
		} else
		{
			// With no current level, a level without upgrades, or an empty pool, the run's single
			// default upgrade is offered.
			UpgradeButton upgradeButton = Instantiate(upgradePrefab, upgradeHolder).GetComponent<UpgradeButton>();
			UpgradeSO upgradeToAdd;
			upgradeToAdd = runData.runDefinition.defaultUpgrade;
			upgradeButton.Init(this).SetUpgradeSO(upgradeToAdd);
		}
	}
	public void CloseMenu()
	{
		foreach (Transform child in infoPanelHolder)
		{
			Destroy(child.gameObject);
		}
		foreach (Transform child in upgradeHolder)
		{
			Destroy(child.gameObject);
		}
		SetVisible(false);
	}
	private void SetVisible(bool show)
	{
		canvasTransform.gameObject.SetActive(show);
	}
	public void ObtainUpgrade(UpgradeSO upgrade)
	{
		ServiceLocator.instance.Get<GameManager>().ObtainUpgrade(upgrade);
		StartNextLevel();
	}

	public void StartNextLevel()
	{
		CloseMenu();
		ServiceLocator.instance.Get<GameManager>().StartLevel();
	}
}
