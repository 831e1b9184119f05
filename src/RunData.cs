/*
 * Holds the changing state of one run: the RunSO it follows, the current level number and its
 * generation seed, probes left, owned upgrades and the current shop offer. The first constructor
 * starts a fresh run at level 1 from the RunSO's starting values, and the second rebuilds a saved
 * run. NextLevel and CloseMenu move the run in and out of the menu shown at the start of each
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

[Serializable]
public class RunData
{
    public RunData(RunSO runSO)
    {
        runDefinition = runSO;
        cLevel = 1;
        onStartOfLevelMenu = true;
        probes = runDefinition.startingProbes;
        // Copies the starting list, so gaining upgrades never changes the shared asset.
        ownedUpgrades = runDefinition.startingUpgrades.ToList();
        cShopUpgrades = new List<UpgradeSO>();
        // A new run gets a fresh seed, while the restoring constructor keeps the saved one.
        RandomizeSeed();
    }

    public RunData(RunSO runSO, int cLevel, bool onStartOfLevelMenu, int probes, int cLevelGenSeed,
                   List<UpgradeSO> ownedUpgrades, List<UpgradeSO> cShopUpgrades)
    {
        runDefinition = runSO;
        this.cLevel = cLevel;
        this.cLevelGenSeed = cLevelGenSeed;
        this.onStartOfLevelMenu = onStartOfLevelMenu;
        this.probes = probes;
        this.ownedUpgrades = ownedUpgrades.ToList();
        this.cShopUpgrades = cShopUpgrades.ToList();
    }

    public RunSO runDefinition { get; private set; }
    public int probes { get; private set; }
    public int cLevel { get; private set; }
    public int cLevelGenSeed { get; private set; }
    public List<UpgradeSO> ownedUpgrades { get; private set; }
    public List<UpgradeSO> cShopUpgrades { get; private set; }
    public bool onStartOfLevelMenu { get;  private set; }

    public void RandomizeSeed()
    {
        // UnityEngine.Random.Range excludes the upper bound for ints, so the seed falls between
        // int.MinValue and int.MaxValue - 1.
        cLevelGenSeed = Random.Range(int.MinValue, int.MaxValue);
    }

    public List<UpgradeSO> GetCurrentUpgradePool()
    {
        // Except also removes duplicates, so each upgrade appears in the pool at most once.
        return runDefinition.availableUpgrades.Except(ownedUpgrades).ToList();
    }

    public void SetProbes(int probes)
    {
        this.probes = probes;
    }

    public void ObtainUpgrade(UpgradeSO upgrade)
    {
        ownedUpgrades.Add(upgrade);
    }
    
    public Level GetCurrentLevel()
    {
        return runDefinition.GetLevel(cLevel);
    }

    public bool ShouldShowStartOfLevelMenu()
    {
        var level = GetCurrentLevel();
        // The menu shows when the level has an info panel, or when it offers upgrades and the pool
        // still holds some.
        return level != null && (level.infoPanel != null || level.hasUpgrades && GetCurrentUpgradePool().Count > 0);
    }

    public List<UpgradeSO> GetShopUpgrades()
    {
        return cShopUpgrades.ToList();
    }

    public void NextLevel()
    {
        cLevel++;
        onStartOfLevelMenu = true;
    }

    public void CloseMenu()
    {
        onStartOfLevelMenu = false;
        // Empties the shop so the next start-of-level menu begins with no offer.
        cShopUpgrades.Clear();
    }
}
