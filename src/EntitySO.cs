/*
 * Asset with an entity's data: name, description, colour, sprite, type, radar and attack effects,
 * logic type name, spawn settings and related entities. It builds rich-text names for the event
 * log and an info-panel entry. When resolving its radar effect, a shared preset takes priority
 * over the entity's own effect.
 */
using TELVOZO.Unity.Attributes;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/EntityData")]
public class EntitySO : AbstractHasInfoSO
{
    public string entityName;
    [Multiline]
    public string shortDesc;
    public Color color = Color.white;
    public int difficulty = 1;
    public int sortIndex;
    public Sprite sprite;

    public EntityType entityType;

    [Tooltip("Used if this entity has a common radar effect (eg. all structures are surrounded by + tiles.)")]
    [SerializeField] RadarDataSO radarPreset;
    [Tooltip("This entity's radar effect. Overridden by preset, if that exists.")]
    [SerializeField] RadarData radarEffect;
    public List<EntityAction> attackEffects;

    [MonoScript]
    public string logic;

    public float appearChance = 0.5f;
    public int maxAmount = 8;
    [Tooltip("When added to the field, add these entities on all surrounding tiles.Respects player spacing, will randomly place any entities that would be blocked.")]
    public EntitySO entityToSpawnOnAdjacentTiles;
    [Tooltip("General-purpose, entities related to this. May be used in random level spawning logic, or elsewhere.")]
    public List<EntitySO> relatedEntities;

    public string GetFancyName()
    {
        // Builds TextMeshPro rich text: a sprite tag, then the name in bold in the entity colour
        // as hex, so a pure red entity gives color=#FF0000. The sprite must be set.
        return "<sprite name=" + this.sprite.name + "> <b><color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + this.entityName + "</color></b>";
    }

    public string GetFancyNamePlural()
    {
        // Same as GetFancyName, except that an s is appended to the name inside the colour tag.
        return "<sprite name=" + this.sprite.name + "> <b><color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + this.entityName + "s</color></b>";
    }

    public RadarData GetRadarEffect()
    {
        // A set preset replaces this entity's own radar effect entirely.
        if (radarPreset)
        {
            return radarPreset.radarEffect;
        }

        return radarEffect;
    }

    public override InfoPanelData GetInfoPanelData()
    {
        // The info panel shows the entity in its own colour, with no action text.
        return new InfoPanelData(entityName, shortDesc, "", sprite, color);
    }
}
