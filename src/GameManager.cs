using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;

public class GameManager : MonoBehaviour, IService
{
    public RunData cRunData { get; private set; }

    public static bool shouldLoadGame = false;

    [SerializeField] private Transform animationHolder;
    [SerializeField] private GameObject pauseMenu;
    [SerializeField] private UpgradeMenu upgradeMenu;
    [SerializeField] private Transform playerUIHolder;

    [SerializeField] private Transform levelCompleteAnim;
    [SerializeField] private Transform gameOverAnim;
    [SerializeField] private Transform gameWinAnim;

    [SerializeField] private SoundClip gameOverSound;
    [SerializeField] private SoundClip gameWinSound;

    [SerializeField] private RunSO runDefinition;

    [HideInInspector] public bool isProbeResolving = false;
    private GameStats gameStats;

    // Reference to the animation when landing on any mine.
    public Transform landOnMineAnimation;
    // Reference to the sound when landing on a difused or tileless mine.
    public SoundClip landOnEmptySound;
    // Reference to the sound when landing on an unrevealed mine.
    public SoundClip landOnMineSound;
    // Reference to the sound when landing on a structure.
    public SoundClip landOnStructSound;
    // Reference to the animation when a structure powers down.
    public Transform structPowerDownAnimation;
    // Reference to the sound when a structure powers down.
    public SoundClip structPowerDownSound;
    // Event triggered whenever the level changes.
    public UnityEvent<int> onLevelChanged;
    // Event triggered whenever the probe count changes.
    public UnityEvent<int> onProbeCountChanged;

    // Event triggered to see if the player's probe can be deducted.
    public System.Func<bool> CheckLoseProbe;

    public void Awake()
    {
        // LoadGame only runs when shouldLoadGame is set. A new run is built when loading wasn't
        // requested, or when the save is missing or unreadable.
        if (!shouldLoadGame || !LoadGame())
            cRunData = new RunData(runDefinition);

        // Stats live in their own file, so ClearSave on a lost or won run keeps wins and
        // highscores.
        gameStats = GameStats.LoadFromFile();
        ServiceLocator.instance.Add(this);
    }

    private void Start()
    {
        // Looked up in Start, after all Awake calls, so services that register in Awake are
        // present.
        ServiceLocator.instance.Get<Minefield>().onRevealedTileCountChanged.AddListener(CheckLevelComplete);
        // Re-applies the current count so onProbeCountChanged listeners show the loaded or
        // starting value.
        SetProbeCount(GetProbeCount());
        // Invoked by name after a short delay, so other objects' Start has run first. Renaming
        // StartGame stops this call without a compile error.
        Invoke("StartGame", 0.01f);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TogglePauseMenu();
        }
    }

    public void TogglePauseMenu()
    {
        pauseMenu.SetActive(!pauseMenu.activeSelf);
    }

    public void StartGame()
    {
        // A run saved while the start-of-level menu was open reopens that menu instead of starting
        // the level.
        if (cRunData.onStartOfLevelMenu)
            OpenStartOfLevelMenu();
        else
            StartLevel();
    }

    #region --- PROBE MANAGEMENT ---

    public Transform GetAnimationHolder()
    {
        return animationHolder;
    }

    /// <summary> Set the player's probe count. </summary>
    public void SetProbeCount(int newCount)
    {
        cRunData.SetProbes(newCount);
        onProbeCountChanged?.Invoke(newCount);
    }

    /// <summary> Get the player's probe count. </summary>
    public int GetProbeCount()
    {
        return cRunData.probes;
    }

    /// <summary> Lose the player's probe. Opens the Game Over screen if probes reaches zero. </summary>
    public void LoseProbe(int numberToLose = 1)
    {
        // Deducts when no handler is set or the handler returns true. Only an explicit false skips
        // it. With several handlers, only the last one's result counts.
        if (CheckLoseProbe?.Invoke() != false)
        {
            SetProbeCount(GetProbeCount() - numberToLose);
            ServiceLocator.instance.Get<EventLog>().AddEntry("<color=red><b>Probe destroyed!</b></color>");
        }

        // Checked even when the deduction was skipped, so a count already at zero or below still
        // ends the game.
        if (cRunData.probes <= 0)
            GameOver();
    }

    public void AddProbes(int numberToGain)
    {
        SetProbeCount(GetProbeCount() + numberToGain);
    }

    #endregion

    #region --- GAME MANAGEMENT ---

    /// <summary> Open the Game Over screen. </summary>
    public void GameOver()
    {
        // Removing the save stops Continue from resuming a lost run.
        ClearSave();
        gameOverAnim.gameObject.SetActive(true);
        if (gameOverSound)
            gameOverSound.PlaySound();
    }

    /// <summary> Open the Game Win screen. </summary>
    public void GameWin()
    {
        // SaveWin writes only the stats file, so the win is kept after the run save is gone.
        ClearSave();
        SaveWin();
        gameWinAnim.gameObject.SetActive(true);
        if (gameWinSound)
            gameWinSound.PlaySound();
    }

    public void RestartRun()
    {
        shouldLoadGame = false;
        SceneManager.LoadScene(1);
    }

    public void ReturnToMenu()
    {
        SceneManager.LoadScene(0);
    }
    #endregion

    #region --- LEVEL MANAGEMENT ---

    /// <summary> If there are no more tiles to reveal and the player still has probes left, display the level complete animation. </summary>
    public void CheckLevelComplete(int tilesLeft)
    {
        // No completion while a probe is still resolving, or once the last probe is gone.
        if (tilesLeft <= 0 && GetProbeCount() > 0 && !isProbeResolving)
            ShowLevelCompleteAnim();
    }

    /// <summary> Show the Level Complete animation and then reveal all tiles. </summary>
    private void ShowLevelCompleteAnim()
    {
        levelCompleteAnim.gameObject.SetActive(true);
        ServiceLocator.instance.Get<Minefield>().RevealAllTiles();
    }

    public void AdvanceToNextLevel()
    {
        // Rerolled before the win check, so the first endless level after a win also gets a new
        // seed.
        cRunData.RandomizeSeed();

        // Exact match, so the win fires once; endless levels past this count never reach it again.
        if (cRunData.cLevel == runDefinition.winAfterXLevels)
        {
            GameWin();
        }
        else
        {
            cRunData.NextLevel();
            OpenStartOfLevelMenu();
        }
    }

    public void StartEndless()
    {
        gameWinAnim.gameObject.SetActive(false);

        cRunData.NextLevel();
        OpenStartOfLevelMenu();
    }

    public void OpenStartOfLevelMenu()
    {
        // Raised before the menu opens, so level displays already show the upcoming level.
        onLevelChanged?.Invoke(cRunData.cLevel);

        // Levels with no authored entry skip the menu. The save here is taken with the menu open,
        // and StartLevel saves again after closing it.
        if (runDefinition.HasLevel(cRunData.cLevel))
        {
            upgradeMenu.OpenStartOfLevelMenu(cRunData);
            SaveGame();
        }
        else
            StartLevel();
    }

    #region --- UPGRADE MANAGEMENT ---

    /// <summary> Get the list of upgrades that can be selected </summary>
    public List<UpgradeSO> GetUpgradePool()
    {
        return cRunData.runDefinition.availableUpgrades;
    }

    /// <summary> Get the list of upgrades that the player owns. </summary>
    public List<UpgradeSO> GetOwnedUpgrades()
    {
        return cRunData.ownedUpgrades;
    }

    /// <summary> Check if the player has the upgrade with the given name. </summary>
    public bool HasUpgrade(string name)
    {
        // Matches by upgradeName, so separate assets with the same name count as owned.
        return GetOwnedUpgrades().Exists(x => x.upgradeName == name);
    }

    /// <summary> Add an upgrade to the player's inventory. </summary>
    public void ObtainUpgrade(UpgradeSO upgrade)
    {
        // Probe bonus is granted before the upgrade is recorded. Upgrades with zero or negative
        // probesToAdd change nothing here.
        if (upgrade.probesToAdd > 0)
            AddProbes(upgrade.probesToAdd);

        cRunData.ObtainUpgrade(upgrade);
        ServiceLocator.instance.Get<UpgradesService>().UpdateVisibleUpgrades?.Invoke();
    }
    #endregion

    /// <summary> Initialize the current level. </summary>
    public void StartLevel()
    {
        Minefield minefield = ServiceLocator.instance.Get<Minefield>();
        EquipmentManager equipmentManager = ServiceLocator.instance.Get<EquipmentManager>();

        minefield.ResetLevel();

        equipmentManager.ResetLevel();

        ServiceLocator.instance.Get<EventLog>().ClearEntries();

        // Closed before saving, so continuing this save starts the level instead of reopening the
        // menu.
        cRunData.CloseMenu();
        SaveGame();
        onLevelChanged?.Invoke(cRunData.cLevel);

        if (runDefinition.HasLevel(cRunData.cLevel))
            minefield.InitLevel(runDefinition.GetLevel(cRunData.cLevel).entities);
        else
        {
            List<EntitySO> entityPool = new List<EntitySO>();
            // Pools every group unlocked at or below the current level. At level 5, groups for
            // levels 1, 3 and 5 all contribute, and entities listed in several groups appear
            // several times.
            foreach (EntitiesOnLevel entity in runDefinition.randomLevelEntities)
                if (entity.level <= cRunData.cLevel)
                    entityPool.AddRange(entity.enitiesToAdd);
            // Difficulty is the level plus difficultyOffset, e.g. level 4 with offset 2 generates
            // as 6. The seed comes from the run, so a continued run rebuilds the same layout.
            minefield.InitRandomLevel(entityPool, cRunData.cLevel + cRunData.runDefinition.difficultyOffset, cRunData.cLevelGenSeed);
        }

        ServiceLocator.instance.Get<UpgradesService>().UpdateVisibleUpgrades?.Invoke();
        equipmentManager.ResetLevel();
    }

    public int GetFreeDisarmCount()
    {
        // Found by entity name, so renaming the Ultimine entity makes this return 0.
        var ultimineAmount = ServiceLocator.instance.Get<Minefield>().initialEntityAmounts.FirstOrDefault(x => x.entity.entityName == "Ultimine");
        return ultimineAmount == null ? 0 : ultimineAmount.amount;
    }
    #endregion

    /// <summary> Add a win to the stats file. </summary>
    public void SaveWin()
    {
        gameStats.wins++;
        gameStats.SaveToFile();
    }

    /// <summary> Save the given score to the highscore file if its higher than the current highscore. </summary>
    public void SaveHighscore(int score)
    {
        if (score > gameStats.normalHighscore)
        {
            gameStats.normalHighscore = score;
            gameStats.SaveToFile();
        }
    }

    /// <summary> Save the given score to the highscore file if its higher than the current highscore. </summary>
    public void SaveRandomModeHighscore(int score)
    {
        if (score > gameStats.randomHighscore)
        {
            gameStats.randomHighscore = score;
            gameStats.SaveToFile();
        }
    }

    public void SaveGame()
    {
        SaveData data = new SaveData(cRunData);
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(SaveData.filePath);
        bf.Serialize(file, data);
        file.Close();

        // The highscore is the level number reached; it is written only when higher than the
        // stored one.
        SaveHighscore(cRunData.cLevel);
    }

    public void ClearSave()
    {
        // File.Delete does not throw when the file is already absent.
        File.Delete(SaveData.filePath);
    }

    public bool LoadGame()
    {
        if (!File.Exists(SaveData.filePath))
            return false;

        BinaryFormatter bf = new BinaryFormatter { Binder = new SaveDataBinder() };
        using FileStream file = File.Open(SaveData.filePath, FileMode.Open);
        SaveData data;
        try
        {
            data = (SaveData)bf.Deserialize(file);
        }
        catch (SerializationException)
        {
            // An unreadable save returns false, and Awake then starts a new run.
            return false;
        }
        file.Close();

        cRunData = data.GetRunData();
        return true;
    }
}

/// <summary>
/// Stored as JSON, apart from the binary run save.
/// </summary>
[Serializable]
public class GameStats
{
    public int wins;
    public int normalHighscore;
    public int randomHighscore;

    /// <summary>
    /// persistentDataPath keeps the file between sessions.
    /// </summary>
    public static string filePath => Application.persistentDataPath + "/Stats.sav";

    /// <summary> Save all stats to the file. </summary>
    public void SaveToFile()
    {
        File.WriteAllText(filePath, JsonUtility.ToJson(this));
    }

    /// <summary> Read stats from the file. </summary>
    public static GameStats LoadFromFile()
    {
        if (!File.Exists(filePath))
            return new GameStats();

        try
        {
            // Empty text can yield null, which ?? replaces. Invalid JSON throws ArgumentException,
            // caught below.
            return JsonUtility.FromJson<GameStats>(File.ReadAllText(filePath)) ?? new GameStats();
        }
        catch (ArgumentException)
        {
            return new GameStats();
        }
    }
}
