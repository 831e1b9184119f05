/*
 * Flat, serializable copy of a RunData. Assets are stored by name and loaded back from Resources
 * under "Upgrades/" and "RunDefinitions/", so each one has to sit in that folder under a unique
 * name. SaveDataBinder limits a binary deserializer to SaveData and string lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class SaveData
{
    public SaveData(RunData runData)
    {
        runDefinitionID = runData.runDefinition.name;
        probes = runData.probes;
        level = runData.cLevel;
        levelGenSeed = runData.cLevelGenSeed;
        onStartOfLevelMenu = runData.onStartOfLevelMenu;
        gameMode = 1;
        // Owned and shop upgrades are kept in separate name lists so the open shop comes back
        // unchanged.
        foreach (var upgradeSO in runData.ownedUpgrades) currentUpgradeIDs.Add(upgradeSO.name);

        foreach (var upgradeSO in runData.cShopUpgrades) currentShopUpgradeIDs.Add(upgradeSO.name);
    }
    
    public string runDefinitionID;
    public int probes;
    public int level;
    public bool onStartOfLevelMenu;
    public int levelGenSeed;
    
    public List<string> currentUpgradeIDs = new();
    public List<string> currentShopUpgradeIDs = new();
    public int gameMode;

    /// <summary>
    /// Application.persistentDataPath is Unity's writable folder for the current platform.
    /// </summary>
    public static string filePath => Application.persistentDataPath + "/CurrentRun.sav";

    public RunData GetRunData()
    {
        var ownedUpgrades = new List<UpgradeSO>();
        var shopUpgrades = new List<UpgradeSO>();
        
        foreach (var id in currentUpgradeIDs)
            ownedUpgrades.Add(Resources.Load<UpgradeSO>("Upgrades/" + id));

        foreach (var id in currentShopUpgradeIDs)
            shopUpgrades.Add(Resources.Load<UpgradeSO>("Upgrades/" + id));

        return new RunData(Resources.Load<RunSO>("RunDefinitions/" + runDefinitionID), level, onStartOfLevelMenu,
                           probes, levelGenSeed, ownedUpgrades, shopUpgrades);
    }
}

/// <summary> Lets a save file hold only the types that SaveData is made of. </summary>
public class SaveDataBinder : SerializationBinder
{
    /// <summary>
    /// Each type name found in the stream passes through here before an object of that type is
    /// created.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(SaveData).FullName)
            return typeof(SaveData);
        // A generic list's type name carries its argument's assembly-qualified name, so only the
        // prefix is compared.
        if (typeName.StartsWith("System.Collections.Generic.List`1[[System.String,"))
            return typeof(List<string>);
        // Throwing stops deserialization for any type not allowed above.
        throw new SerializationException("A save file can't hold " + typeName);
    }
}
