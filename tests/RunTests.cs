/*
 * Plays whole runs through the host: taking offers, probing, how entities interact, equipment,
 * moving between levels, saving, game over, the HUD, menus and hover panels. Covered picks an
 * unrevealed mine or safe tile, and ClearLevel probes safe tiles until the level changes or the
 * win text shows. Both read the live Minefield each time they are called, so they always see the
 * latest board.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RunTests : GameTest
{
    /// <summary>
    /// Returns the first unrevealed tile that matches the mine flag. First throws if no such tile
    /// is left.
    /// </summary>
    private static Tile Covered(bool mine) { return Field.GetTiles().First(t => !t.IsRevealed() && t.IsMine() == mine); }

    /// <summary> Probes every safe tile until the level-complete screen has come and gone. </summary>
    private static void ClearLevel()
    {
        int level = Game.cRunData.cLevel;
        // Stops after 100 steps, after a level change or once the win text shows. When no
        // interactable safe tile is left, it waits a second so the level-complete screen can move
        // on.
        for (int i = 0; i < 100 && Game.cRunData.cLevel == level && !Host.Render().Contains("You win"); i++)
        {
            var safe = Field.GetTiles().FirstOrDefault(t => !t.IsRevealed() && !t.IsMine() && t.IsInteractable());
            Do(safe ? "click " + At(safe) : "wait 1");
        }
    }

    [Fact]
    public void TakingAnOfferGrantsItAndStartsTheLevel()
    {
        Do("click New Game");
        var offers = Offers();
        // Level 1 offers three different upgrades. The chosen one's button, named without '
        // Probe', must be missing before it is taken and shown after.
        Assert.Equal(3, offers.Distinct().Count());
        var pick = offers.First(o => o != "Advanced Radar");
        Assert.DoesNotContain("[" + pick.Replace(" Probe", "") + "]", Host.Render());

        Assert.Contains("[" + pick.Replace(" Probe", "") + "]", Do("click " + pick));
        Assert.Equal(pick, Game.GetOwnedUpgrades().Single().upgradeName);
        Assert.Empty(Offers());
    }

    [Fact]
    public void DefaultUpgradeAddsProbesOnALevelWithoutOffers()
    {
        // Level 3, continued on the menu, gives only the default Extra Probes offer, which raises
        // 2 probes to 4.
        ContinueAt(3, 2, true);
        Assert.Equal(new[] { "Extra Probes" }, Offers());
        Do("click Extra Probes");
        Assert.Equal(4, Game.GetProbeCount());
    }

    [Fact]
    public void ProbingOpensTheFieldAndAMineCostsAProbe()
    {
        NewRun();
        Do("click 4,4");
        // The first shot leaves 4,4 and its 8 neighbours free of entities and reveals more than
        // those 9 tiles. Each revealed empty tile with no structure next to it must show its mine
        // count, or nothing when the count is 0.
        Assert.DoesNotContain(Field.GetAdjacentTiles(Tile(4, 4)).Append(Tile(4, 4)), t => t.entitySO);
        Assert.True(Revealed() > 9);
        Assert.Contains(Log(), l => l.Contains("First shot"));
        foreach (var t in Field.GetTiles().Where(t => t.IsRevealed() && !t.entitySO && !t.adjacentTiles.Any(a => a.IsStructure())))
        {
            int mines = t.adjacentTiles.Count(a => a.IsMine());
            Assert.Equal(mines > 0 ? mines.ToString() : "", Radar(t));
        }

        // Landing on a mine after the first shot takes the count from 3 to 2.
        Do("click " + At(Covered(true)));
        Assert.Equal(2, Game.GetProbeCount());
        Assert.Contains(Log(), l => l.Contains("Probe destroyed!"));
    }

    [Fact]
    public void HypersonicAttackDestroysTheProbeBeforeItLands()
    {
        NewRun();
        ClearedField();
        // ClearedField already used the first shot, so the Forge at 5,0 in column 5 destroys this
        // probe before it lands, and 5,5 stays covered.
        Place(5, 0, "Forge");
        Do("click 5,5");
        Assert.False(Tile(5, 5).IsRevealed());
        Assert.Contains(Log(), l => l.Contains("SIGNAL LOST"));
        Assert.Equal(2, Game.GetProbeCount());
    }

    [Fact]
    public void AttacksResolveByPriorityAndLandingOnAStructureIsInvincible()
    {
        NewRun();
        ClearedField();
        // Probes at 0,3 and 0,5 aim and load the mortar at 0,4. The third probe lands on the
        // Battery at 5,4, next to the Cryomine. The log must show the shell before the freeze, and
        // all 3 probes are kept.
        Place(5, 3, "Cryomine");
        Place(5, 4, "Battery");
        Place(0, 4, "Mortar");
        Do("click 0,3");
        Do("click 0,5");
        Do("click 5,4");
        Assert.Matches("fires a shell![\\s\\S]*freezes the probe", string.Join("\n", Log()));
        Assert.Contains(Log(), l => l.Contains("Probe recovered."));
        Assert.Equal(3, Game.GetProbeCount());
    }

    [Fact]
    public void DarkMinesShareALineAndMirrorMinesKeepTheirOppositeClear()
    {
        // Level 2 is generated from five different seeds. Each layout needs exactly three Dark
        // Mines sharing one row or column, and a single Mirror Mine whose opposite is neither 4,4
        // nor a neighbour of 4,4.
        for (int seed = 0; seed < 5; seed++)
        {
            Random.InitState(seed);
            ContinueAt(2, 3);
            Do("click 4,4");
            var dark = Field.GetTiles().Where(t => t.entitySO && t.entitySO.entityName == "Dark Mine").ToList();
            Assert.Equal(3, dark.Count);
            Assert.True(dark.Select(Field.GetXCoord).Distinct().Count() == 1 || dark.Select(Field.GetYCoord).Distinct().Count() == 1);
            var mirror = Field.GetTiles().Single(t => t.entitySO && t.entitySO.entityName == "Mirror Mine");
            var opposite = Field.GetOppositeTile(mirror);
            Assert.NotEqual(Tile(4, 4), opposite);
            Assert.DoesNotContain(Tile(4, 4), Field.GetAdjacentTiles(opposite));
        }
    }

    [Fact]
    public void FlagsMarkTilesWithTheChosenIcon()
    {
        NewRun();
        Do("click 4,4");
        var a = Covered(false);
        // A right click flags a tile while the Probe tool is active. Scrolling and then the
        // Battery button change the flag icon, and with the Flag tool a left click places that
        // icon. Back on Probe, clicking a flagged tile removes the flag without revealing the
        // tile.
        Do("right " + At(a));
        Assert.True(a.IsFlagged());
        Do("scroll -1");
        Assert.Equal("Mine", Gear.flag.GetFlagIcon().name);
        Do("click Battery");
        Assert.Equal("Battery", Gear.flag.GetFlagIcon().name);
        var b = Field.GetTiles().Last(t => !t.IsRevealed());
        Do("click Flag");
        Do("click " + At(b));
        Assert.Equal("Battery", b.transform.Find("UpperHighlight").GetComponent<Image>().sprite.name);

        Do("click Probe");
        Do("click " + At(a));
        Assert.False(a.IsFlagged());
        Assert.False(a.IsRevealed());
    }

    [Fact]
    public void DisarmRemovesMinesAndScannerRevealsAnArea()
    {
        // Disarm is blocked before the first shot. On a mine it removes the mine, and on a safe
        // tile it logs a failure. Scanner is aimed at a covered safe tile whose neighbours are all
        // covered, and it reveals that tile and all its neighbours.
        ContinueAt(1, 3, "Disarm", "Scanner");
        Assert.Contains("[Disarm] (can't click)", Host.Render());
        Do("click 4,4");
        var mine = Covered(true);
        Do("click Disarm");
        Do("click " + At(mine));
        Assert.False(mine.IsMine());
        Assert.Contains(Log(), l => l.StartsWith("Disarmed"));
        Do("click " + At(Covered(false)));
        Assert.Contains("Disarm failed - not a mine.", Log());

        Do("click Scanner");
        var target = Field.GetTiles().First(t => !t.IsRevealed() && !t.IsMine() && t.adjacentTiles.All(a => !a.IsRevealed()));
        Do("click " + At(target));
        Assert.True(target.adjacentTiles.Append(target).All(t => t.IsRevealed()));
    }

    [Fact]
    public void ArmoredAndStealthProbesLastFiveTurns()
    {
        ContinueAt(1, 3, "ArmoredProbe", "StealthProbe");
        ClearedField();
        // Armored survives mines at x 0, 2, 4 and 6 on row 2. The fifth landing, at 8,2, also has
        // a Cryomine at 8,4 and destroys the probe. Afterwards the type is back to Normal with 2
        // probes.
        Do("click Armored");
        for (int x = 0; x < 5; x++)
        {
            Place(x * 2, 2, "Mine");
            if (x == 4)
                Place(8, 4, "Cryomine");
            Do("click " + x * 2 + ",2");
            Assert.Contains(Log(), l => l.Contains(x < 4 ? "Probe recovered." : "Probe destroyed!"));
        }
        Assert.Equal(2, Game.GetProbeCount());
        Assert.IsType<ProbeType_Normal>(Gear.probe.activeProbeType);

        // Stealth landing at 7,7 is not frozen by the Cryomine at 7,5, but the Forge at 7,0 in the
        // same column still strikes it.
        Do("click Stealth");
        Place(7, 5, "Cryomine");
        Place(7, 0, "Forge");
        Do("click 7,7");
        Assert.DoesNotContain(Log(), l => l.Contains("freezes"));
        Assert.Contains(Log(), l => l.Contains("strikes"));
    }

    [Fact]
    public void AbilitiesHaveUsesCooldownsAndReasons()
    {
        // Analyzer highlights at least one safe tile and needs one turn to recharge, which the
        // probe at 0,0 uses up. Hazard View marks 2,5 near the Cryomine and then has no uses left.
        // Terrain Map reveals 4 mines: the three from ClearedField plus the Cryomine. Recycling
        // then removes every entity.
        ContinueAt(1, 3, "Analyzer", "HazardView", "Recycling", "TerrainMap");
        var analyzer = Gear.GetEquipment<Ability_Analyzer>();
        Assert.Equal("Can't be used before first shot", analyzer.cActionText);
        ClearedField();
        Place(2, 7, "Cryomine");

        Do("click Analyzer");
        Assert.Contains(Field.GetTiles(), t => !t.IsMine() && t.transform.Find("UpperHighlight").GetComponent<Image>().IsActive());
        Assert.Equal("Ready in 1 turns", analyzer.cActionText);
        Do("click 0,0");
        Assert.Equal("Use", analyzer.cActionText);

        Do("click Hazard View");
        Assert.True(Tile(2, 5).transform.Find("LowerHighlight").GetComponent<Image>().IsActive());
        Assert.Equal("No uses left", Gear.GetEquipment<Ability_HazardView>().cActionText);
        Do("click Terrain Map");
        Assert.Equal(4, Field.GetTiles().Count(t => t.IsMine() && t.IsRevealed()));
        Do("click Recycling");
        Assert.DoesNotContain(Field.GetTiles(), t => t.entitySO);
    }

    [Fact]
    public void SalvageKeepsOneProbe()
    {
        // Salvage saves the probe on the first mine, keeping 3 probes. The second mine takes the
        // count down to 2.
        ContinueAt(1, 3, "Salvage");
        Do("click 4,4");
        Do("click " + At(Covered(true)));
        Assert.Equal(3, Game.GetProbeCount());
        Assert.Contains(Log(), l => l.Contains("Probe saved by Salvage."));
        Do("click " + At(Covered(true)));
        Assert.Equal(2, Game.GetProbeCount());
    }

    [Fact]
    public void LevelsFollowUntilTheWinAndEndlessGoesOn()
    {
        // 30 probes keep ClearLevel from running out. Level 1 leads to level 2 with a new seed and
        // three offers. From level 5, two clears reach the win screen, record 1 win and remove the
        // save, and Endless moves on to level 7 without the win text.
        ContinueAt(1, 30);
        var seed = Game.cRunData.cLevelGenSeed;
        ClearLevel();
        Assert.Equal(2, Game.cRunData.cLevel);
        Assert.NotEqual(seed, Game.cRunData.cLevelGenSeed);
        Assert.Equal(3, Offers().Count);

        ContinueAt(5, 30);
        Assert.Contains(Field.initialEntityAmounts, a => a.entity.entityName == "Mine");
        ClearLevel();
        Assert.Equal(6, Game.cRunData.cLevel);
        ClearLevel();
        Assert.Contains("You win!", Host.Render());
        Assert.Equal(1, GameStats.LoadFromFile().wins);
        Assert.False(File.Exists(SaveData.filePath));
        Do("click Endless");
        Assert.Equal(7, Game.cRunData.cLevel);
        Assert.DoesNotContain("You win!", Host.Render());
    }

    [Fact]
    public void LosingTheLastProbeEndsTheRun()
    {
        // With a single probe, one mine ends the run and deletes the save. Restart then begins
        // level 1 with 3 probes.
        ContinueAt(1, 1);
        Do("click 4,4");
        Assert.Contains("Game over: no probes left.", Do("click " + At(Covered(true))));
        Assert.False(File.Exists(SaveData.filePath));
        Do("click Restart");
        Assert.Equal((1, 3), (Game.cRunData.cLevel, Game.GetProbeCount()));
    }

    [Fact]
    public void RunsAreSavedAndHighscoresKept()
    {
        ContinueAt(4, 3, "Disarm");
        // Reads the save back: level 4, 3 probes, Disarm as the only upgrade id, and not on the
        // menu. Reaching level 4 also sets the normal highscore to 4.
        var saved = (SaveData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(File.OpenRead(SaveData.filePath));
        Assert.Equal((4, 3, "Disarm", false), (saved.level, saved.probes, saved.currentUpgradeIDs.Single(), saved.onStartOfLevelMenu));
        Assert.Equal(4, GameStats.LoadFromFile().normalHighscore);
    }

    [Fact]
    public void HoveringShowsTheInfoPanel()
    {
        NewRun();
        Do("click 4,4");
        // Hovering a covered tile, the Probe tool, an infocenter entry and the first-shot marker
        // each show their panel text.
        Assert.Contains("Unrevealed", Do("hover " + At(Covered(false))));
        Assert.Contains("Fires a probe at a tile.", Do("hover Probe"));
        Assert.Contains("A plain mine. Landing on it destroys the probe.", Do("hover Mine"));
        Assert.Contains("The first probe you fire is invincible", Do("hover First shot"));
    }

    [Fact]
    public void InfocenterCountsRevealedEntities()
    {
        NewRun();
        Do("click 4,4");
        // After the first shot the infocenter lists 6 Mines and 0/1. Probing the single structure
        // and then a mine changes these to 6(-1) and 1/1.
        Assert.Contains("[Mine]\n      6", Host.Render().Replace("\r", ""));
        Assert.Contains("0/1", Host.Render());
        Do("click " + At(Field.GetTiles().Single(t => t.IsStructure())));
        Do("click " + At(Covered(true)));
        Assert.Contains("6(-1)", Host.Render());
        Assert.Contains("1/1", Host.Render());
    }

    [Fact]
    public void EventLogListsTheProbesEvents()
    {
        NewRun();
        Do("click 4,4");
        Do("click " + At(Covered(true)));
        // Markup tags are stripped and the landing line is cut down to its fixed prefix, because
        // the rest names the tile. The log must read: landing, destruction, then an empty entry.
        Assert.Equal(new[] { "Probe lands on", "Probe destroyed!", "" }, Log().Select(l => System.Text.RegularExpressions.Regex.Replace(l, "<[^>]*>", "")).Select(l => l.StartsWith("Probe lands on") ? "Probe lands on" : l));
        // Hovering the log line about the mine opens the Mine's info panel.
        Assert.Contains("A plain mine.", Do("hover Probe lands on Mine."));
    }

    [Fact]
    public void PauseMenuResumesRestartsAndLeaves()
    {
        NewRun();
        // Escape opens the pause menu. Settings opens and closes from there, and Resume hides the
        // menu again.
        Assert.Contains("[Resume]", Do("key Escape"));
        Assert.Contains("[Global Volume", Do("click Settings").Replace("<", "["));
        Do("click Close");
        Assert.DoesNotContain("[Resume]", Do("click Resume"));
        Do("key Escape");
        Do("click Restart");
        // Restart from the pause menu starts a new run that has none of the upgrade taken in
        // NewRun.
        Assert.Empty(Game.GetOwnedUpgrades());
        Do("key Escape");
        Do("click Main Menu");
        Assert.Equal(0, SceneManager.loadedSceneIndex);
    }

    [Fact]
    public void HudCountsLevelProbesAndTiles()
    {
        ContinueAt(2, 1);
        var screen = Host.Render();
        Assert.Contains("Level 2", screen);
        // One probe left is shown with the singular word 'probe'. Carriage returns are removed so
        // the line break matches on any platform.
        Assert.Contains("  1\n  probe left", screen.Replace("\r", ""));
        Assert.Matches(@"\d+ tiles to reveal", screen);
    }

    [Fact]
    public void CursorFollowsTheToolAndMarksTheLastProbe()
    {
        NewRun();
        // Before the first shot, hovering shows the Probe cursor. After it, the last probe is
        // marked on that tile and the cursor is hidden there. With the Flag tool, hovering a
        // covered tile shows the Flag cursor.
        Assert.Contains("Probe Cursor on 3,3", Do("hover 3,3"));
        Do("click 3,3");
        Assert.Contains("Last probe on 3,3", Host.Render());
        Assert.DoesNotContain("Cursor on", Do("hover 3,3"));
        Do("click Flag");
        Assert.Contains("Flag Cursor on", Do("hover " + At(Covered(false))));
    }
}
