/*
 * Serializable data describing one level, including its entity amounts and upgrade flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Level
{
    public string name;
    public int levelNum;
    public Transform infoPanel;
    public List<EntityAmount> entities;
    public bool hasUpgrades = true;
}
