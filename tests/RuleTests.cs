/*
 * Checks the board rules: range patterns, neighbour and opposite lookup, radar colours and marks,
 * seeded level generation, the start-of-level menu and how each entity type behaves. Most tests
 * start a run, call ClearedField so only three mines around 9,9 are left, then Place entities and
 * read radar text or event log lines after probing. Place runs frames after each placement, so the
 * radar is up to date before the asserts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// Lets tests ask by coordinates and passes the tile to the base Radar, which gives empty text
    /// while the radar label is disabled.
    /// </summary>
    private static string Radar(int x, int y) { return Radar(Tile(x, y)); }

    [Fact]
    public void RangePatternsReachTheRightTiles()
    {
        Do("click New Game");
        var o = Tile(4, 4);
        // A tile is not inside its own EVERYWHERE range, but it is inside its SELF range.
        Assert.False(Field.IsTileInRange(o, o, RangePattern.EVERYWHERE));
        Assert.True(Field.IsTileInRange(o, o, RangePattern.SELF));
        Assert.False(Field.IsTileInRange(o, Tile(4, 5), RangePattern.NONE));
        Assert.True(Field.IsTileInRange(o, Tile(0, 9), RangePattern.EVERYWHERE));
        // From 4,4, SQUARE with range 2 covers 6,2 (dx 2, dy 2) but not 7,4 (dx 3).
        Assert.True(Field.IsTileInRange(o, Tile(6, 2), RangePattern.SQUARE, 2));
        Assert.False(Field.IsTileInRange(o, Tile(7, 4), RangePattern.SQUARE, 2));
        // CROSS with range 2 reaches 4,6 in a straight line, but not the diagonal 5,5 and not 4,7
        // at distance 3.
        Assert.True(Field.IsTileInRange(o, Tile(4, 6), RangePattern.CROSS, 2));
        Assert.False(Field.IsTileInRange(o, Tile(5, 5), RangePattern.CROSS, 2));
        Assert.False(Field.IsTileInRange(o, Tile(4, 7), RangePattern.CROSS, 2));
        // CROSS_INF covers the whole column through 4,4, so 4,9 is inside it and 5,9 is not.
        Assert.True(Field.IsTileInRange(o, Tile(4, 9), RangePattern.CROSS_INF));
        Assert.False(Field.IsTileInRange(o, Tile(5, 9), RangePattern.CROSS_INF));
        // CROSS_X_INF also covers both full diagonals: from 4,4, the tile 8,0 is at (+4,-4) and
        // 9,9 is at (+5,+5), while 6,5 at (+2,+1) lies on no line.
        Assert.True(Field.IsTileInRange(o, Tile(8, 0), RangePattern.CROSS_X_INF));
        Assert.True(Field.IsTileInRange(o, Tile(9, 9), RangePattern.CROSS_X_INF));
        Assert.False(Field.IsTileInRange(o, Tile(6, 5), RangePattern.CROSS_X_INF));
    }

    [Fact]
    public void NeighboursOppositesAndRadarColoursAtTheEdges()
    {
        Do("click New Game");
        // Neighbours come back in row order, y first and then x, and are cut off at the edges: a
        // corner has 3, an edge tile has 5 and an inner tile has 8.
        Assert.Equal(new[] { Tile(1, 0), Tile(0, 1), Tile(1, 1) }, Field.GetAdjacentTiles(Tile(0, 0)));
        Assert.Equal(5, Field.GetAdjacentTiles(Tile(9, 5)).Count);
        Assert.Equal(3, Field.GetAdjacentTiles(Tile(9, 9)).Count);
        Assert.Equal(8, Field.GetAdjacentTiles(Tile(5, 5)).Count);
        Assert.Equal(new[] { Tile(0, 8), Tile(1, 9) }, Field.GetCardinalTiles(Tile(0, 9)));
        // Cardinal tiles follow the same row order, and the corner 0,9 has only two of them.
        Assert.Equal(new[] { Tile(5, 4), Tile(4, 5), Tile(6, 5), Tile(5, 6) }, Field.GetCardinalTiles(Tile(5, 5)));
        // The opposite tile mirrors both coordinates on the 10 by 10 board, so 2,3 becomes 9-2,
        // 9-3, which is 7,6.
        Assert.Equal(Tile(7, 6), Field.GetOppositeTile(Tile(2, 3)));
        Assert.Equal(Tile(0, 0), Field.GetOppositeTile(Tile(9, 9)));

        // Reads the private radarColors list by reflection. A count of 0 gives entry 0, a count of
        // 3 gives entry 2, and 99 gives the last entry.
        var colors = (List<Color>)typeof(Minefield).GetField("radarColors", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Field);
        Assert.Equal(colors[0], Field.GetRadarColor(0));
        Assert.Equal(colors[2], Field.GetRadarColor(3));
        Assert.Equal(colors[^1], Field.GetRadarColor(99));
    }

    [Fact]
    public void SameSeedAndDifficultyGiveTheSameRandomLevel()
    {
        Do("click New Game");
        // The pool is every entity entry from the standard run's random-level groups, flattened
        // into one list.
        var pool = Resources.Load<RunSO>("RunDefinitions/Standard").randomLevelEntities.SelectMany(e => e.enitiesToAdd).ToList();
        // Builds a level from this seed with the value 20 and joins each entity's name and amount
        // into a string, so two layouts can be compared directly.
        string Level(int seed)
        {
            Field.InitRandomLevel(pool, 20, seed);
            return string.Join(",", Field.initialEntityAmounts.Select(a => a.entity.entityName + a.amount));
        }
        Assert.Equal(Level(42), Level(42));
        Assert.NotEqual(Level(42), Level(43));
        Assert.Contains("Mine", Level(42));
    }

    [Fact]
    public void HighestSpecialRadarWinsAndAmountsStillAdd()
    {
        Do("click New Game");
        // The Structure preset adds the '+' mark and the Cryomine adds its own effect. However
        // many times '+' is added, the display is expected to show the Cryomine's '*'.
        var plus = Resources.Load<RadarDataSO>("RadarPresets/Structure").radarEffect;
        var frost = Resources.Load<EntitySO>("Entities/Cryomine").GetRadarEffect();
        var t = Tile(3, 3);
        t.AddEffectToRadarDisplay(plus);
        t.AddEffectToRadarDisplay(frost);
        t.AddEffectToRadarDisplay(plus);
        t.UpdateRadarDisplay();
        Assert.Equal("*", Radar(3, 3));

        t.ClearRadar();
        // This time the frost effect is added with true, and together with a plain amount of 1 the
        // display must show the count 2 rather than a special mark.
        t.AddEffectToRadarDisplay(frost, true);
        t.AddEffectToRadarDisplay(new RadarData { amount = 1 });
        t.UpdateRadarDisplay();
        Assert.Equal("2", Radar(3, 3));
    }

    [Fact]
    public void FirstShotIsInvincibleAndLateAttacksDealNoDamage()
    {
        NewRun();
        // A Forge at 4,0 shares column 4 with the first shot. Its strike is logged, but the first
        // shot cannot be destroyed, so the probe is recovered and 3 probes remain.
        Tile(4, 0).SetEntitySO(Resources.Load<EntitySO>("Entities/Forge"));
        Do("click 4,4");
        Assert.Contains(Log(), l => l.Contains("strikes"));
        Assert.Contains(Log(), l => l.Contains("Probe recovered."));
        Assert.True(Tile(4, 4).IsRevealed());
        Assert.Equal(3, Game.GetProbeCount());

        ClearedField();
        Place(2, 2, "Mine");
        // The mine at 2,2 gets a SQUARE range-1 attack with priority -1, so landing next to it at
        // 2,3 logs the attack. The probe still returns and the count stays at 3.
        Tile(2, 2).SetAttackEffect(new EntityAction { pattern = RangePattern.SQUARE, range = 1, priority = -1, damage = 1 });
        Do("click 2,3");
        Assert.Contains(Log(), l => l.Contains("Attacks!"));
        Assert.Contains(Log(), l => l.Contains("Probe returns."));
        Assert.Equal(3, Game.GetProbeCount());
    }

    [Fact]
    public void BlockedReasonsComeInOrder()
    {
        // Both probe types are blocked before the first shot. After it, Stealth can load. Once
        // Armored is equipped, both report that another type is equipped, and Stealth is drawn as
        // unclickable.
        ContinueAt(1, 3, "ArmoredProbe", "StealthProbe");
        var armored = Gear.GetEquipment<ProbeType_Armored>();
        var stealth = Gear.GetEquipment<ProbeType_Stealth>();
        Assert.Equal("Can't be used before first shot", armored.cActionText);
        Do("click 4,4");
        Assert.Equal("Load", stealth.cActionText);
        Do("click Armored");
        Assert.Equal("Another probe type is already equipped", stealth.cActionText);
        Assert.Equal("Another probe type is already equipped", armored.cActionText);
        Assert.Contains("[Stealth] (can't click)", Host.Render());
    }

    [Fact]
    public void StartOfLevelMenuShowsForInfoPanelsOrUpgradesInThePool()
    {
        // RunData is built directly here, without a scene: level 1, on the menu, 3 probes, with
        // the first two available upgrades owned.
        var run = Resources.Load<RunSO>("RunDefinitions/Standard");
        var owned = run.availableUpgrades.Take(2).ToList();
        var data = new RunData(run, 1, true, 3, 0, owned, new List<UpgradeSO>());
        Assert.True(data.ShouldShowStartOfLevelMenu());
        // The current pool is the available upgrades minus the two that are owned.
        Assert.Equal(run.availableUpgrades.Skip(2), data.GetCurrentUpgradePool());
        Assert.False(new RunData(run, 5, true, 3, 0, owned, new List<UpgradeSO>()).ShouldShowStartOfLevelMenu());

        // A bare run whose only level has upgrades shows no menu while its pool is empty. Adding
        // one available upgrade makes the menu show.
        var bare = ScriptableObject.CreateInstance<RunSO>();
        bare.levels.Add(new Level { levelNum = 1, hasUpgrades = true });
        Assert.False(new RunData(bare, 1, true, 3, 0, new List<UpgradeSO>(), new List<UpgradeSO>()).ShouldShowStartOfLevelMenu());
        bare.availableUpgrades.Add(owned[0]);
        Assert.True(new RunData(bare, 1, true, 3, 0, new List<UpgradeSO>(), new List<UpgradeSO>()).ShouldShowStartOfLevelMenu());
    }

    [Fact]
    public void MirrorMineAlsoCountsAroundItsOppositeTile()
    {
        NewRun();
        ClearedField();
        Place(2, 1, "MirrorMine");
        // A MirrorMine at 2,1 counts next to itself, at 1,0, and next to its opposite 7,8, where
        // 6,7 is a neighbour. 5,5 is next to neither, so it stays blank.
        Assert.Equal("1", Radar(1, 0));
        Assert.Equal("1", Radar(6, 7));
        Assert.Equal("", Radar(5, 5));
    }

    [Fact]
    public void UltimineBringsARingOfMinesAndFreeDisarms()
    {
        // The saved standard level 4 holds an Ultimine. Every tile around it must hold a plain
        // Mine, and one Disarm use comes with a Disarm button.
        ContinueAt(4, 3);
        Do("click 4,4");
        var ultimine = Field.GetTiles().Single(t => t.entitySO && t.entitySO.entityName == "Ultimine");
        Assert.All(ultimine.adjacentTiles, t => Assert.Equal("Mine", t.entitySO.entityName));
        Assert.Equal(1, Gear.GetEquipment<Tool_Disarm>().uses);
        Assert.Contains("[Disarm]", Host.Render());
    }

    [Fact]
    public void BatteryPowersStructuresUntilItIsDestroyed()
    {
        NewRun();
        ClearedField();
        // The Battery at 0,9 powers both CryoCells, and 4,4 next to the cell at 5,5 shows '+'.
        // While powered, probing a cell only reveals it. After the Battery is probed, a warning is
        // logged and probing the cell at 7,2 destroys it.
        Place(0, 9, "Battery");
        Place(5, 5, "CryoCell");
        Place(7, 2, "CryoCell");
        Assert.Equal("+", Radar(4, 4));
        Do("click 5,5");
        Assert.Contains(Log(), l => l.StartsWith("Revealed"));
        Do("click 0,9");
        Assert.Contains("<color=\"yellow\">Revealed structures lose power.</color>", Log());
        Do("click 7,2");
        Assert.Contains(Log(), l => l.StartsWith("Destroyed"));
    }

    [Fact]
    public void AdvancedRadarKeepsStructureMarksOffDiagonals()
    {
        // With AdvancedRadar the structure mark appears only on straight-line neighbours: 5,4
        // shows '+' and the diagonal 4,4 shows nothing.
        ContinueAt(1, 3, "AdvancedRadar");
        ClearedField();
        Place(5, 5, "CryoCell");
        Assert.Equal("", Radar(4, 4));
        Assert.Equal("+", Radar(5, 4));
    }

    [Fact]
    public void CryomineThawsWhenItsCellsAreGone()
    {
        NewRun();
        ClearedField();
        // While the CryoCell at 7,7 exists, 2,3 next to the Cryomine shows '*'. Probing the cell
        // turns this into a plain count of 1, and probing 2,4 afterwards logs no freeze.
        Place(2, 2, "Cryomine");
        Place(7, 7, "CryoCell");
        Assert.Equal("*", Radar(2, 3));
        Do("click 7,7");
        Assert.Equal("1", Radar(2, 3));
        Do("click 2,4");
        Assert.DoesNotContain(Log(), l => l.Contains("freezes"));
    }

    [Fact]
    public void MortarAimsLoadsThenFires()
    {
        NewRun();
        ClearedField();
        // The mortar at 0,5 is handled by three probes next to it: the first makes it take aim,
        // the second makes it load, and on the third it fires and costs a probe, leaving 2 of 3.
        Place(0, 5, "Mortar");
        Do("click 1,5");
        Assert.Contains(Log(), l => l.Contains("takes aim"));
        Do("click 0,4");
        Assert.Contains(Log(), l => l.Contains("loads a shell"));
        Do("click 0,6");
        Assert.Contains(Log(), l => l.Contains("fires a shell!"));
        Assert.Equal(2, Game.GetProbeCount());
    }

    [Fact]
    public void ProximityMineArmsThenExplodes()
    {
        NewRun();
        ClearedField();
        // A probe at 5,6 next to the proximity mine arms it and starts the beeping state. A later
        // probe at 5,3, two tiles away, makes it explode, which reveals it and costs a probe.
        Place(5, 5, "ProximityMine");
        Do("click 5,6");
        Assert.Contains(Log(), l => l.Contains("detects the probe and arms"));
        Assert.Equal("ProxyMineBeeping", Tile(5, 5).mineAnim.currentState);
        Do("click 5,3");
        Assert.Contains(Log(), l => l.Contains("explodes!"));
        Assert.True(Tile(5, 5).IsRevealed());
        Assert.Equal(2, Game.GetProbeCount());
    }
}
