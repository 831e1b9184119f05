/*
 * Defines the InfoPanelData payload and the Infocenter, which lists how many of each mine and
 * structure the current level holds. Rows are built per level from entity amounts and placed under
 * a mines or structures holder. Default entries are kept across levels and never destroyed. The
 * same entry list also serves as the cycle of flag icons that the mouse wheel steps through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct InfoPanelData
{
    public string title;
    public string desc;
    public string availableActions;
    public Sprite sprite;
    /// <summary>
    /// Nullable so that InfoPanel can tell an unset color from a set one and use its own default.
    /// </summary>
    public Color? color;

    public InfoPanelData(string title, string desc, string availableActions = "", Sprite sprite = null, Color? color = null)
    {
        this.title = title;
        this.desc = desc;
        this.availableActions = availableActions;
        this.sprite = sprite;
        this.color = color;
    }
}

public class Infocenter : MonoBehaviour, IService
{
    [SerializeField] private GameObject minesTitle;
    [SerializeField] private GameObject structsTitle;
    [SerializeField] private Transform minesHolder;
    [SerializeField] private Transform structsHolder;
    [SerializeField] private InfocenterEntry entryPrefab;
    public List<InfocenterEntry> defaultEntries;

    private readonly List<InfocenterEntry> entries = new();

    public void Awake()
    {
        ServiceLocator.instance.Add(this);
        entries.AddRange(defaultEntries);
    }

    private void Update()
    {
        // A positive wheel delta steps to the previous entry and a negative one steps to the next.
        if (Mathf.Abs(Input.mouseScrollDelta.y) > 0.1f)
            SwitchFlagIcon(-Mathf.RoundToInt(Mathf.Sign(Input.mouseScrollDelta.y)));
    }


    private void SwitchFlagIcon(int dir)
    {
        EquipmentManager equipmentManager = ServiceLocator.instance.Get<EquipmentManager>();

        // Finds the entry whose sprite matches the current flag icon, and starts from the first
        // default entry when none matches.
        var entry = entries.Find(x => x.infoPanelEntry.data.sprite == equipmentManager.flag.GetFlagIcon());
        if (entry == null)
            entry = defaultEntries[0];

        // The C# remainder keeps the sign, so stepping back from index 0 gives -1 and the loop
        // wraps it: with 5 entries, -1 becomes 4.
        var newIndex = (entries.IndexOf(entry) + dir) % entries.Count;
        while (newIndex < 0 && entries.Count > 0)
            newIndex += entries.Count;

        equipmentManager.flag.SetFlagIcon(entries[newIndex].infoPanelEntry.data.sprite);
        equipmentManager.quietEquipSound.PlaySound();
    }

    public void Clear()
    {
        // Only rows created for a level are destroyed, and the list is then rebuilt from the
        // defaults.
        foreach (var entry in entries)
        {
            if (!defaultEntries.Contains(entry))
                Destroy(entry.gameObject);
        }

        entries.Clear();
        entries.AddRange(defaultEntries);
    }

    public void InitDisplayForLevel(List<EntityAmount> entitiesSource)
    {
        Clear();

        // Sorts a copy, so the caller's list keeps its order, and sortIndex sets the display
        // order.
        List<EntityAmount> entities = entitiesSource.ToList();
        entities.Sort((x, y) => x.entity.sortIndex - y.entity.sortIndex);

        minesTitle.SetActive(entities.Exists(x => x.entity.entityType == EntityType.MINE));
        structsTitle.SetActive(entities.Exists(x => x.entity.entityType == EntityType.STRUCTURE));
        foreach (var e in entities)
        {
            GetOrAddEntry(e.entity).AddAmount(e.amount);
            // An entity that spawns another on adjacent tiles adds 8 of that entity for each
            // instance, so 3 instances add 24.
            if (e.entity.entityToSpawnOnAdjacentTiles != null)
                GetOrAddEntry(e.entity.entityToSpawnOnAdjacentTiles).AddAmount(8 * e.amount);
        }
    }

    /// <summary>
    /// Returns the existing row for the entity, or creates one under the holder for its type.
    /// initialAmount only applies to a newly created row.
    /// </summary>
    public InfocenterEntry GetOrAddEntry(EntitySO entity, int initialAmount = 0)
    {
        var entry = entries.Find(x => x.entity == entity);

        if (entry)
            return entry;

        if (entity.entityType == EntityType.MINE)
            entry = Instantiate(entryPrefab, minesHolder);
        else if (entity.entityType == EntityType.STRUCTURE)
            entry = Instantiate(entryPrefab, structsHolder);

        entry.Init(entity, initialAmount);

        if (entry)
            entries.Add(entry);

        return entry;
    }
}
