/*
 * Keeps a 10-by-10 board of Tile components in a flat row-major list, where index = x + 10 * y,
 * and registers itself with the ServiceLocator so other scripts can reach it. A level is set up in
 * two steps: InitLevel or InitRandomLevel decides which entities appear and how many of each, and
 * then the first qualifying click runs PopulateMinefield, which places them away from the clicked
 * tile. After that, any code can set shouldUpdateDisplay, and the next Update recomputes radar
 * numbers, tile interactivity and the unrevealed-tile count in one pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class Minefield : MonoBehaviour, IService
{
    public const int GRID_WIDTH = 10;
    public const int GRID_HEIGHT = 10;
    /// <summary>
    /// The capacity only reserves space, because the tiles are appended in Start; every index loop
    /// and the coordinate math expect exactly 100 entries.
    /// </summary>
    private readonly List<Tile> grid = new List<Tile>(GRID_WIDTH * GRID_HEIGHT);

    [HideInInspector] public bool shouldUpdateDisplay;
    [SerializeField] private Transform tilePrefab;
    [SerializeField] private List<Color> radarColors;
    /// <summary>
    /// Row or column index that holds every Dark Mine; it is picked again on each PopulateMinefield
    /// and is -1 before the first one.
    /// </summary>
    private int darkMineLine = -1;
    /// <summary>
    /// Remembered so that UpdateInteractable can reapply the same on/off state after the active
    /// tool changes which tiles qualify.
    /// </summary>
    private bool interactable = true;
    private bool isDarkMineLineVertical;
    /// <summary>
    /// Stays false until entities are placed; it gates population on click, the exact recount, and
    /// the estimate made at level start.
    /// </summary>
    private bool isMinefieldPopulated;

    /// <summary>
    /// True while at least one unrevealed tile holds an entity named "Battery".
    /// </summary>
    public bool isBatteryActive => GetEntityCount("Battery", true) > 0;

    [HideInInspector] public List<EntityAmount> initialEntityAmounts;

    /// <summary>
    /// Sentinel well above the 100 tiles, so the first SetUnrevealedTileCount always differs from
    /// it and raises the event.
    /// </summary>
    [HideInInspector] public int unrevealedTileCount = 9999;
    [HideInInspector] public UnityAction<Tile> onStructureDestroyed;
    [HideInInspector] public UnityAction onRecycling;
    public UnityEvent<int> onRevealedTileCountChanged;
    public Action<EntitySO, Tile> onEntityChangedOrRevealed;


    public void Awake()
    {
        // Registering in Awake puts the service in place before any Start method calls
        // Get<Minefield>; the key is the type name "Minefield".
        ServiceLocator.instance.Add(this);
    }

    private void Start()
    {
        CreateGridTiles();
    }

    public void RevealAllTiles()
    {
        foreach (var t in GetTiles())
            t.Reveal();
    }

    public void ResetLevel()
    {
        // Reuses the same 100 tile instances. Clearing the flag lets the next click populate the
        // board again, and restoring the sentinel makes the next estimate fire the event.
        for (var i = 0; i < GRID_WIDTH * GRID_HEIGHT; i++) grid[i].ResetTile();
        isMinefieldPopulated = false;
        unrevealedTileCount = 9999;
    }

    public void CreateGridTiles()
    {
        // Appends 100 new tiles, so this has to run exactly once; a second call would leave
        // entries past index 99 that no coordinate maps to.
        for (var i = 0; i < GRID_WIDTH * GRID_HEIGHT; i++)
            grid.Add(Instantiate(tilePrefab, transform).GetComponent<Tile>());
    }

    public void InitLevel(List<EntityAmount> entities)
    {
        // Copies the list but not its entries, so the level keeps its own list even if the caller
        // later changes theirs.
        initialEntityAmounts = entities.ToList();

        ServiceLocator.instance.Get<Infocenter>().InitDisplayForLevel(initialEntityAmounts);
        SetInteractable(true);
        // Before population only an estimate is possible; after it, UpdateUnrevealedTileCount
        // counts the tiles exactly.
        if (!isMinefieldPopulated) EstimateInitialUnrevealedTileCount();
    }

    public void InitRandomLevel(List<EntitySO> availableEntities, int difficulty, int seed)
    {
        GenerateRandomEntityAmounts(availableEntities, difficulty, seed);
        ServiceLocator.instance.Get<Infocenter>().InitDisplayForLevel(initialEntityAmounts);
        SetInteractable(true);
        if (!isMinefieldPopulated) EstimateInitialUnrevealedTileCount();
    }

    /// <summary>
    /// Builds initialEntityAmounts from a seeded System.Random, so one seed and one entity list
    /// always give the same amounts. Each round adds entities that are not yet chosen, then spends
    /// a difficulty budget by raising amounts one at a time. This only picks amounts; placement
    /// happens later in AddEntity with UnityEngine.Random.
    /// </summary>
    private void GenerateRandomEntityAmounts(List<EntitySO> availableEntities, int difficulty, int seed)
    {
        initialEntityAmounts = new List<EntityAmount>();
        // Works on a copy, because chosen entities are removed from the pool and the caller's list
        // has to stay untouched.
        availableEntities = availableEntities.ToList();
        // Set at the start of each round and cleared whenever that round adds a new entry; a round
        // that adds nothing ends the outer loop.
        var emergencyExit = false;
        var random = new System.Random(seed);
        Debug.Log(seed);

        // Scales the target by a factor in [1, 1.5); for example 20 with a draw of 0.8 gives
        // floor(20 * 1.4) = 28.
        difficulty = Mathf.FloorToInt(difficulty * (1f + (float)random.NextDouble() * 0.5f));
        var initialDifficulty = difficulty;
        // Rounds continue while more than 5 points are left; each round ends the loop with a 20%
        // chance, or ends it if nothing new was added.
        while (difficulty > 5 && !emergencyExit)
        {
            emergencyExit = true;
            // Iterates over a snapshot because the loop removes entries from availableEntities.
            // Each entity joins with probability appearChance and can join only once per call.
            foreach (var entity in availableEntities.ToList())
                if (random.NextDouble() < entity.appearChance)
                {
                    emergencyExit = false;
                    availableEntities.Remove(entity);
                    initialEntityAmounts.Add(new EntityAmount { entity = entity, amount = 1 });
                    // A Cryomine always brings its first related entity along, at amount 1.
                    if (entity.entityName == "Cryomine")
                        initialEntityAmounts.Add(
                            new EntityAmount { entity = entity.relatedEntities[0], amount = 1 });
                }

            // Guarantees at least one MINE-type entry by adding the entity named "Mine" when no
            // mine was chosen.
            if (initialEntityAmounts.Find(x => x.entity.entityType == EntityType.MINE) == null)
            {
                emergencyExit = false;
                initialEntityAmounts.Add(new EntityAmount
                {
                    entity = availableEntities.Find(x => x.entityName == "Mine"), amount = 1
                });
            }

            // The inner loop stops at the first entry that gets an increment, so shuffling keeps
            // the same entries from always coming first.
            initialEntityAmounts.Shuffle(random);
            // Each pass uses up one tick and each increment gives it back, so five passes in a row
            // with no increment stop the spending.
            var emergencyTimer = 5;
            while (difficulty > 0 && emergencyTimer > 0)
            {
                emergencyTimer--;
                foreach (var entityAmount in initialEntityAmounts)
                {
                    // Entries at their maxAmount are skipped, and an Ultimine stops at 2 when the
                    // scaled target was 25 or less.
                    if (entityAmount.amount >= entityAmount.entity.maxAmount) continue;
                    if (entityAmount.entity.entityName == "Ultimine" && entityAmount.amount >= 2 &&
                        initialDifficulty <= 25) continue;
                    // Chance to add one more is the average of appearChance and 0.5; appearChance
                    // 0.3 gives 0.4.
                    if (random.NextDouble() >= (entityAmount.entity.appearChance + 0.5f) / 2) continue;

                    entityAmount.amount++;
                    // The budget can go below zero, because the cost is subtracted without
                    // checking what remains.
                    difficulty -= entityAmount.entity.difficulty;
                    emergencyTimer++;
                    // At most one increment per pass; the next pass starts again from the top of
                    // the shuffled list.
                    break;
                }
            }

            if (random.NextDouble() < 0.2)
                emergencyExit = true;
        }


        // Logs the points spent against the target, for example "27 / 25" when the last increment
        // went past the budget.
        Debug.Log(initialDifficulty - difficulty + " / " + initialDifficulty);
    }

    private void Update()
    {
        if (shouldUpdateDisplay)
            UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        // The flag is cleared before the updates, so an update that sets it again schedules
        // another pass on the next frame.
        shouldUpdateDisplay = false;
        // Radar comes first because the chain reveals it triggers change which tiles are revealed,
        // and both following steps read that state.
        UpdateRadar();
        UpdateInteractable();
        UpdateUnrevealedTileCount();
    }

    public void OnTileHovered(Tile t)
    {
        var cursorManager = ServiceLocator.instance.Get<CursorManager>();
        if (t.IsInteractable())
        {
            cursorManager.ShowAndMoveCursor(t.transform.position);
        }
        else
        {
            cursorManager.HideCursor();
        }
    }

    public void OnTileUnhovered(Tile t)
    {
        ServiceLocator.instance.Get<CursorManager>().HideCursor();
    }

    public void OnTileClicked(Tile t)
    {
        var equipment = ServiceLocator.instance.Get<EquipmentManager>();

        // Populates on the first click unless the active tool is a Tool_Probe aimed at a flagged
        // tile. Population runs before UseActiveTool, so the tool acts on a filled board.
        if (!isMinefieldPopulated && (!(equipment.activeTool is Tool_Probe) || !t.IsFlagged()))
            PopulateMinefield(t);

        if (equipment != null) equipment.UseActiveTool(t);

        ServiceLocator.instance.Get<CursorManager>().HideCursor();
    }

    /// <summary>
    /// Places all mines before any structure; each copy goes through AddEntity with the clicked
    /// tile kept clear.
    /// </summary>
    public void PopulateMinefield(Tile playerTile)
    {
        isMinefieldPopulated = true;
        var mines = initialEntityAmounts.Where(x => x.entity.entityType == EntityType.MINE).ToList();
        var structures = initialEntityAmounts.Where(x => x.entity.entityType == EntityType.STRUCTURE).ToList();
        // Chooses whether Dark Mines share a column or a row, and which one (0 to 9, valid either
        // way on a square grid).
        isDarkMineLineVertical = Random.Range(0, 2) == 1;
        darkMineLine = Random.Range(0, 10);
        foreach (var entityAmount in mines)
        for (var j = 0; j < entityAmount.amount; j++)
            AddEntity(playerTile, entityAmount.entity);

        foreach (var entityAmount in structures)
        for (var j = 0; j < entityAmount.amount; j++)
            AddEntity(playerTile, entityAmount.entity);
    }

    /// <summary>
    /// Places one entity by rejection sampling with up to 50 random draws. A draw is rejected if
    /// the tile is occupied, is the player tile, or touches it. For a Mirror Mine the same test
    /// applies to the mirrored tile. For an entity that spawns others around itself, the tile must
    /// be more than 2 steps from the player in x or y. A setTargetTile that passes is used without
    /// drawing.
    /// </summary>
    private void AddEntity(Tile playerTile, EntitySO entityData, Tile setTargetTile = null)
    {
        var targetTile = setTargetTile;
        var emergencyTimer = 50;
        while (emergencyTimer > 0 && (targetTile == null ||
                                      targetTile.entitySO != null ||
                                      targetTile == playerTile ||
                                      GetAdjacentTiles(targetTile).Contains(playerTile) ||
                                      entityData.entityName == "Mirror Mine" && (playerTile == GetOppositeTile(targetTile) ||
                                                                                 GetAdjacentTiles(
                                                                                         GetOppositeTile(
                                                                                             targetTile))
                                                                                     .Contains(playerTile)) ||
                                      entityData.entityToSpawnOnAdjacentTiles != null &&
                                      IsTileInRange(playerTile, targetTile, RangePattern.SQUARE, 2)))
        {
            int i;
            if (entityData.entityName == "Dark Mine")
            {
                if (isDarkMineLineVertical)
                    i = Random.Range(0, GRID_HEIGHT) * GRID_WIDTH + darkMineLine;
                else
                    i = Random.Range(0, GRID_WIDTH) + darkMineLine * GRID_WIDTH;
            }
            else
            {
                i = Random.Range(0, GRID_WIDTH * GRID_HEIGHT);
            }

            emergencyTimer--;
            targetTile = grid[i];
        }

        // The entity is dropped if all 50 draws failed.
        if (emergencyTimer > 0) targetTile.SetEntitySO(entityData);

        // Each neighbour is only a starting point for the spawned entity; if that neighbour is
        // rejected, AddEntity draws somewhere else on the board.
        if (entityData.entityToSpawnOnAdjacentTiles != null)
            foreach (var t in GetAdjacentTiles(targetTile))
                AddEntity(playerTile, entityData.entityToSpawnOnAdjacentTiles, t);
    }

    /// <summary>
    /// Asks every tile whether its entity's action reaches playerTile and pairs each tile with the
    /// action it returns; stealth is passed through unchanged.
    /// </summary>
    public List<(Tile, EntityAction)> GetAttacks(Tile playerTile, bool stealth = false)
    {
        var results = new List<(Tile, EntityAction)>();
        foreach (var t in grid)
        {
            var action = t.GetActionIfInRange(playerTile, stealth);
            if (action != null)
                results.Add((t, action));
        }

        return results;
    }

    /// <summary>
    /// Each pass covers the whole grid before the next begins, because one tile's radar effect
    /// lands on other tiles and has to be complete before any number is shown or chain-revealed.
    /// </summary>
    public void UpdateRadar()
    {
        foreach (var t in grid)
        {
            t.ClearRadar();
            t.ClearLowerHighlight();
        }

        foreach (var t in grid) t.ApplyRadarEffect();

        foreach (var t in grid) t.UpdateRadarDisplay();

        // Revealed tiles with a zero radar reading start a chain reveal.
        foreach (var t in grid)
            if (t.IsZeroRadarAndRevealed())
                t.ChainReveal(true);
    }

    public void UpdateUnrevealedTileCount()
    {
        if (!isMinefieldPopulated) return;
        // Counts tiles that are neither revealed nor mines.
        var newCount = grid.Where(t => !t.IsRevealed() && !t.IsMine()).Count();

        SetUnrevealedTileCount(newCount);
    }

    private void EstimateInitialUnrevealedTileCount()
    {
        // Starts from 100, subtracts one per mine and eight per entity that spawns on adjacent
        // tiles, and keeps at least 9. For example, 12 mines and 2 spawners give 100 - 12 - 16 =
        // 72.
        var estimate = GRID_WIDTH * GRID_HEIGHT;
        foreach (var entityAmount in initialEntityAmounts)
        {
            if (entityAmount.entity.entityType == EntityType.MINE) estimate -= entityAmount.amount;

            if (entityAmount.entity.entityToSpawnOnAdjacentTiles != null)
                estimate -= 8 * entityAmount.amount;
        }

        estimate = Math.Max(estimate, 9);
        SetUnrevealedTileCount(estimate);
    }

    private void SetUnrevealedTileCount(int newCount)
    {
        // Listeners hear only real changes.
        if (newCount == unrevealedTileCount)
            return;
        unrevealedTileCount = newCount;
        onRevealedTileCountChanged?.Invoke(unrevealedTileCount);
    }

    public void SetInteractable(bool setInteractable)
    {
        var equipmentManager = ServiceLocator.instance.Get<EquipmentManager>();
        // Tiles are updated only when an EquipmentManager exists. The second argument says whether
        // the active tool accepts that tile.
        foreach (var t in grid)
            if (equipmentManager)
                t.SetInteractable(setInteractable,
                                  equipmentManager && equipmentManager.activeTool.tileInteractableCondition(t));
        // Stored even when no tile was updated, so a later UpdateInteractable applies the state
        // once a manager exists.
        interactable = setInteractable;
    }

    public void UpdateInteractable()
    {
        SetInteractable(interactable);
    }

    /// <summary>
    /// Matches by entityName string; with unrevealedOnly, revealed tiles are not counted.
    /// </summary>
    public int GetEntityCount(string entityName, bool unrevealedOnly = false)
    {
        var count = 0;
        foreach (var t in grid)
            if (t.entitySO && t.entitySO.entityName == entityName)
                if (!unrevealedOnly || !t.IsRevealed())
                    count++;

        return count;
    }

    /// <summary>
    /// Column from the list position; index 47 gives x = 7.
    /// </summary>
    public int GetXCoord(Tile t)
    {
        return grid.IndexOf(t) % GRID_WIDTH;
    }

    /// <summary>
    /// Row from the list position; index 47 gives y = 4.
    /// </summary>
    public int GetYCoord(Tile t)
    {
        return grid.IndexOf(t) / GRID_WIDTH;
    }

    /// <summary>
    /// Expects 0 ≤ x, y &lt; 10; x = 10 with y = 0 gives index 10, which is tile (0, 1).
    /// </summary>
    public Tile GetTileFromCoords(int x, int y)
    {
        return grid[x + GRID_WIDTH * y];
    }

    /// <summary>
    /// Point reflection through the board centre: (2, 3) maps to (7, 6), which is index 67.
    /// </summary>
    public Tile GetOppositeTile(Tile t)
    {
        var targetX = GetXCoord(t);
        var targetY = GetYCoord(t);
        return grid[GRID_WIDTH - 1 - targetX + GRID_WIDTH * (GRID_HEIGHT - 1 - targetY)];
    }

    /// <summary>
    /// Returns up to four neighbours in the order up, left, right, down, with edge tiles having
    /// fewer.
    /// </summary>
    public List<Tile> GetCardinalTiles(Tile t)
    {
        var results = new List<Tile>();
        var x = GetXCoord(t);
        var y = GetYCoord(t);
        if (y > 0)
            results.Add(GetTileFromCoords(x, y - 1));
        if (x > 0)
            results.Add(GetTileFromCoords(x - 1, y));
        if (x < GRID_WIDTH - 1)
            results.Add(GetTileFromCoords(x + 1, y));
        if (y < GRID_HEIGHT - 1)
            results.Add(GetTileFromCoords(x, y + 1));

        return results;
    }

    /// <summary>
    /// Returns the eight surrounding tiles, which drops to 5 on an edge and 3 in a corner.
    /// </summary>
    public List<Tile> GetAdjacentTiles(Tile t)
    {
        var results = new List<Tile>();
        var x = GetXCoord(t);
        var y = GetYCoord(t);
        if (y > 0)
        {
            if (x > 0) results.Add(GetTileFromCoords(x - 1, y - 1));
            results.Add(GetTileFromCoords(x, y - 1));
            if (x < GRID_WIDTH - 1) results.Add(GetTileFromCoords(x + 1, y - 1));
        }

        if (x > 0) results.Add(GetTileFromCoords(x - 1, y));
        if (x < GRID_WIDTH - 1) results.Add(GetTileFromCoords(x + 1, y));
        if (y < GRID_HEIGHT - 1)
        {
            if (x > 0) results.Add(GetTileFromCoords(x - 1, y + 1));
            results.Add(GetTileFromCoords(x, y + 1));
            if (x < GRID_WIDTH - 1) results.Add(GetTileFromCoords(x + 1, y + 1));
        }

        return results;
    }

    public bool IsTileInRange(Tile origin, Tile target, RangePattern pattern, int range = 0)
    {
        // A tile is never in range of itself, except for the SELF pattern.
        if (origin == target) return pattern == RangePattern.SELF;
        // SQUARE allows up to range steps in both x and y. CROSS is that square limited to the
        // same row or column. CROSS_X_INF also accepts both diagonals, so origin (2, 2) reaches
        // (5, 5) because x - y is equal.
        return pattern switch
        {
            RangePattern.NONE => false,
            RangePattern.SQUARE => Mathf.Abs(GetXCoord(origin) - GetXCoord(target)) <= range &&
                                   Mathf.Abs(GetYCoord(origin) - GetYCoord(target)) <= range,
            RangePattern.EVERYWHERE => true,
            RangePattern.CROSS => IsTileInRange(origin, target, RangePattern.SQUARE,
                                                range) &&
                                  IsTileInRange(origin, target, RangePattern.CROSS_INF),
            RangePattern.CROSS_INF => GetXCoord(origin) == GetXCoord(target) ||
                                      GetYCoord(origin) == GetYCoord(target),
            RangePattern.CROSS_X_INF => GetXCoord(origin) == GetXCoord(target) ||
                                        GetYCoord(origin) == GetYCoord(target) ||
                                        GetXCoord(origin) - GetYCoord(origin) ==
                                        GetXCoord(target) - GetYCoord(target) ||
                                        GetXCoord(origin) + GetYCoord(origin) ==
                                        GetXCoord(target) + GetYCoord(target),
            RangePattern.SELF => origin == target,
            _ => throw new NotImplementedException()
        };
    }

    /// <summary>
    /// Returns the live list itself, so changes made by a caller alter the board.
    /// </summary>
    public List<Tile> GetTiles()
    {
        return grid;
    }

    public List<Tile> GetTiles(Func<Tile, bool> condition)
    {
        var results = new List<Tile>();
        foreach (var tile in grid)
            if (condition(tile))
                results.Add(tile);

        return results;
    }

    /// <summary>
    /// Radar numbers are 1-based into radarColors, with zero or below using the first colour and
    /// values past the end using the last; with 3 colours, radar 5 gives the third.
    /// </summary>
    public Color GetRadarColor(int radarNumber)
    {
        if (radarColors.Count == 0)
            return Color.grey;

        if (radarNumber <= 0)
            return radarColors[0];
        if (radarNumber > radarColors.Count)
            return radarColors[^1];
        return radarColors[radarNumber - 1];
    }
}
