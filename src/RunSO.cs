/*
 * Asset definition of a run: its length, a difficulty offset, its fixed levels, the upgrade lists,
 * starting probes, and entities to add to random levels at given level numbers. Levels are found
 * by their levelNum field, not by list position, and a missing number gives null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class EntitiesOnLevel
{
    public int level;
    public List<EntitySO> enitiesToAdd;
}

[CreateAssetMenu(menuName = "ScriptableObjects/RunData")]
public class RunSO : ScriptableObject
{
    public int winAfterXLevels;
    public int difficultyOffset;
    public List<Level> levels;
    public List<UpgradeSO> availableUpgrades;
    public List<UpgradeSO> startingUpgrades;
    public UpgradeSO defaultUpgrade;
    public List<EntitiesOnLevel> randomLevelEntities;
    public int startingProbes = 3;


    public bool HasLevel(int levelNum)
    {
        return GetLevel(levelNum) != null;
    }

    public Level GetLevel(int levelNum)
    {
        return levels.Find(x => x.levelNum == levelNum);
    }
}
