using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> Starts the example host on a fresh engine and data folder, and drives it as a user would. </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Engine.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
        Application.quitRequested = false;
        GameManager.shouldLoadGame = false;
        UnityEngine.Random.InitState(7);
        Host.Start();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(Application.persistentDataPath, true);
    }

    protected static Minefield Field => ServiceLocator.instance.Get<Minefield>();
    protected static GameManager Game => ServiceLocator.instance.Get<GameManager>();
    protected static EquipmentManager Gear => ServiceLocator.instance.Get<EquipmentManager>();

    protected static string Do(string command)
    {
        Assert.Null(Host.Execute(command));
        return Host.Render();
    }

    protected static Tile Tile(int x, int y) { return Field.GetTileFromCoords(x, y); }

    protected static string At(Tile t) { return Field.GetXCoord(t) + "," + Field.GetYCoord(t); }

    protected static List<string> Offers()
    {
        return Host.ActiveObjects().Select(go => go.GetComponent<UpgradeButton>()).Where(b => b).Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text).ToList();
    }

    protected static List<string> Log()
    {
        return ServiceLocator.instance.Get<EventLog>().transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponent<EventLogEntry>().GetComponentInChildren<TextMeshProUGUI>().text).ToList();
    }

    /// <summary> A new run from the menu, taking the first upgrade offered on level 1. </summary>
    protected static void NewRun()
    {
        Do("click New Game");
        Do("click " + Offers()[0]);
    }

    /// <summary> Continues a saved run at the level's start, with these upgrades owned. </summary>
    protected static void ContinueAt(int level, int probes, params string[] upgrades)
    {
        ContinueAt(level, probes, false, upgrades);
    }

    protected static void ContinueAt(int level, int probes, bool onMenu, params string[] upgrades)
    {
        var run = Resources.Load<RunSO>("RunDefinitions/Standard");
        var owned = upgrades.Select(u => Resources.Load<UpgradeSO>("Upgrades/" + u)).ToList();
        using (var file = File.Create(SaveData.filePath))
            new BinaryFormatter().Serialize(file, new SaveData(new RunData(run, level, onMenu, probes, 11, owned, new List<UpgradeSO>())));
        SceneManager.LoadScene(0);
        Host.RunFrames(0.1f);
        Do("click Continue");
    }

    /// <summary>
    /// Fires the first probe at a corner, then empties the field but for three mines that shut the
    /// corner tile 9,9 in, so the level can't be completed while a test places entities.
    /// </summary>
    protected static void ClearedField()
    {
        Do("click 0,0");
        foreach (var t in Field.GetTiles())
            t.ResetTile();
        foreach (var (x, y) in new[] { (8, 8), (8, 9), (9, 8) })
            Place(x, y, "Mine");
    }

    protected static void Place(int x, int y, string entity)
    {
        Tile(x, y).SetEntitySO(Resources.Load<EntitySO>("Entities/" + entity));
        Host.RunFrames(0.1f);
    }

    protected static string Radar(Tile t)
    {
        var radar = t.transform.Find("Radar").GetComponent<TextMeshProUGUI>();
        return radar.enabled ? radar.text : "";
    }

    protected static int Revealed() { return Field.GetTiles().Count(t => t.IsRevealed()); }
}
