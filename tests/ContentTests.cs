using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ContentTests
{
    [Fact]
    public void SavedRunComesBackWithTheSameAssets()
    {
        var run = Resources.Load<RunSO>("RunDefinitions/Standard");
        var disarm = Resources.Load<UpgradeSO>("Upgrades/Disarm");
        var data = new RunData(run, 3, true, 5, 1234, new List<UpgradeSO> { disarm }, new List<UpgradeSO> { run.availableUpgrades[1] });

        var restored = new SaveData(data).GetRunData();

        Assert.Same(run, restored.runDefinition);
        Assert.Same(disarm, restored.ownedUpgrades[0]);
        Assert.Same(run.availableUpgrades[1], restored.cShopUpgrades[0]);
        Assert.Contains(disarm, run.availableUpgrades);
        Assert.Equal((3, 5, 1234, true), (restored.cLevel, restored.probes, restored.cLevelGenSeed, restored.onStartOfLevelMenu));
        Assert.Equal("Mine", run.GetLevel(1).entities[0].entity.entityName);
    }
}
