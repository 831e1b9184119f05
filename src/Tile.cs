/*
 * A minefield cell that may hold a mine or structure under a cover, along with a radar count and
 * highlight overlays. It keeps its image, border, radar text and info-panel entry in step with
 * that state. SetEntitySO derives the attack, radar, logic and land-on effects from the entity,
 * redraws the tile and notifies the parent Minefield. Reveal and ChainReveal only start clips on
 * anim; the cover is actually removed in RevealFromAnim. Radar numbers are rebuilt by ClearRadar,
 * then each active entity's ApplyRadarEffect adding into its neighbours, then UpdateRadarDisplay.
 * The minefield reference is first set in Start.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Tile : MonoBehaviour
{
    public EntitySO entitySO { get; private set; } //assigned on SetEntitySO
    private Minefield minefield; //assigned on Start
    [SerializeField] private Button button;
    [SerializeField] private Image cover, mineImage, entityBorder;
    [SerializeField] private TextMeshProUGUI radarText;
    [SerializeField] private Image lowerHighlight, upperHighlight;
    [SerializeField] private Animation anim;
    public Animator mineAnim;
    [SerializeField] private Sprite flagSprite, mineBorderSprite, structBorderSprite;
    [SerializeField] private InfoPanelEntry infoPanelEntry;

    private int radarNumber;
    private RadarData specialRadarDisplay;
    private EntityAction attackEffect; //assigned on SetEntitySO
    private EntityAction landOnEffect; //assigned on UpdateLandOnTileEffect
    [HideInInspector] public RadarData radarEffect; //assigned on SetEntitySO
    private EntityLogic logic; //assigned on SetEntitySO
    private static InfoPanelData unrevealedInfoPanelData = new InfoPanelData("Unrevealed", "", "");
    private static InfoPanelData emptyInfoPanelData = default;
    private static InfoPanelData radarInfoPanelData = new InfoPanelData("Radar", "Shows the total number of mines in the 8 adjacent tiles.", "");
    private static InfoPanelData flagHighlightData = new InfoPanelData("Flagged", "You've flagged this tile.", "");
    private InfoPanelData? upperHighlightData;
    private bool isBatteryPowered = false;

    private List<Tile> _adjacentTiles;
    /// <summary>
    /// Fetched from the minefield on first use and cached, so later calls return the same list
    /// without asking again.
    /// </summary>
    public List<Tile> adjacentTiles { get { if (_adjacentTiles == null) _adjacentTiles = minefield.GetAdjacentTiles(this); return _adjacentTiles; } }

    public bool IsMine() { return entitySO && entitySO.entityType == EntityType.MINE; }
    public bool IsStructure() { return entitySO && entitySO.entityType == EntityType.STRUCTURE; }
    /// <summary>
    /// Mines are always active; a structure is active while covered, or when revealed and the
    /// battery is on. With ignoreBattery a revealed structure is never active, whatever the battery
    /// state.
    /// </summary>
    public bool IsActive(bool ignoreBattery = false) { return entitySO && (!IsStructure() || !IsRevealed() || (!ignoreBattery && minefield.isBatteryActive)); }
    /// <summary>
    /// Revealed state is not stored separately; it is just whether the cover image is shown.
    /// </summary>
    public bool IsRevealed() { return !cover.IsActive(); }
    /// <summary>
    /// Negative totals also count as zero, but any special symbol makes the tile non-zero.
    /// </summary>
    public bool IsZeroRadar() { return radarNumber <= 0 && specialRadarDisplay == null; }
    public bool IsZeroRadarAndRevealed() { return IsZeroRadar() && IsRevealed(); }
    public bool IsAttacker() { return attackEffect != null && attackEffect.pattern != RangePattern.NONE; }
    /// <summary>
    /// A flag is recognised by the highlight's description matching the flag entry's description.
    /// </summary>
    public bool IsFlagged() { return upperHighlight.enabled && upperHighlightData.Value.desc == flagHighlightData.desc; }
    public int GetAttackPriority() { if (attackEffect == null) return 0; return attackEffect.priority; }

    private void Awake() { mineAnim.enabled = false; UpdateDisplay(); }

    private void Start() { minefield = GetComponentInParent<Minefield>(); }

    /// <summary>
    /// Rebuilds the sprite, border and tint from the entity and battery state, then refreshes the
    /// radar text and info panel.
    /// </summary>
    public void UpdateDisplay()
    {
        mineImage.enabled = entitySO != null;
        entityBorder.enabled = false;
        if (entitySO)
        {
            mineImage.sprite = entitySO.sprite;
            if (IsStructure()) //if structure, show outline and full opacity if active, opacity of 50% if inactive
            {
                if (minefield.isBatteryActive) //structure is active
                {
                    entityBorder.sprite = structBorderSprite;
                    mineImage.color = Color.white;
                    entityBorder.color = entitySO.color;
                    entityBorder.enabled = true;
                    // Only a revealed structure is marked as powered, so a covered one never plays
                    // the power-down effect.
                    isBatteryPowered = IsRevealed();
                }
                else //structure is inactive
                {
                    // Plays the power-down animation and sound once, on the first redraw after a
                    // powered structure loses the battery, and then clears the mark.
                    if (isBatteryPowered)
                    {
                        isBatteryPowered = false;
                        Instantiate(ServiceLocator.instance.Get<GameManager>().structPowerDownAnimation, ServiceLocator.instance.Get<GameManager>().GetAnimationHolder()).position = transform.position;
                        ServiceLocator.instance.Get<GameManager>().structPowerDownSound.PlaySound();
                    }
                    mineImage.color = new Color(1f, 1f, 1f, 0.5f);
                }
            }
            else //mine, show outline
            {
                entityBorder.sprite = mineBorderSprite;
                mineImage.color = Color.white;
                entityBorder.color = entitySO.color;
                entityBorder.enabled = true;
            }
        }
        UpdateRadarDisplay();
    }

    /// <summary>
    /// Only the first attack effect is used. The logic object is built by reflection from the
    /// entity's type name, with this tile passed to its constructor, so that name must resolve
    /// through Type.GetType.
    /// </summary>
    public void SetEntitySO(EntitySO entityData)
    {
        var oldEntity = entitySO;
        entitySO = entityData;
        SetAttackEffect(entitySO != null && entitySO.attackEffects.Count > 0 ? entitySO.attackEffects[0] : null);
        SetRadarEffect(entitySO != null ? entitySO.GetRadarEffect() : null);
        if (entitySO && !string.IsNullOrEmpty(entitySO.logic)) logic = Activator.CreateInstance(Type.GetType(entityData.logic), new object[] { this }) as EntityLogic;
        else logic = null;
        UpdateLandOnTileEffect();
        UpdateDisplay();
        // Listeners are told about the old entity and then the new one; an empty side is skipped.
        if (oldEntity) minefield.onEntityChangedOrRevealed?.Invoke(oldEntity, this);
        if (entitySO) minefield.onEntityChangedOrRevealed?.Invoke(entitySO, this);
        minefield.shouldUpdateDisplay = true;
    }

    public void RemoveEntity()
    {
        // The guard keeps an already empty tile from redrawing and raising events again.
        if (entitySO != null) SetEntitySO(null);
    }

    public void ResetTile()
    {
        // The entity is cleared before the cover is restored, so Unreveal reports no entity for
        // this tile.
        RemoveEntity();
        Unreveal();
        ClearOverlays();
        UpdateInfoPanelEntry();
    }

    public void SetAttackEffect(EntityAction newEffect)
    {
        attackEffect = newEffect;
    }

    public void SetRadarEffect(RadarData newEffect)
    {
        radarEffect = newEffect;
    }

    public void UpdateLandOnTileEffect()
    {
        // A structure deals no damage; its message says "Revealed" when the battery is on and it
        // is not the Battery, and "Destroyed" otherwise. A mine deals 1 damage. The battery state
        // is read now, so this must be called again when it changes.
        if (IsStructure()) landOnEffect = new EntityAction() { damage = 0, uniqueMessage = minefield.isBatteryActive && entitySO.entityName != "Battery" ? "Revealed {0}." : "Destroyed {0}.", ignoreVagueMessages = true, ignoreStealth = true, priority = 0, animationPrefab = null, sound = ServiceLocator.instance.Get<GameManager>().landOnStructSound };
        else if (IsMine()) landOnEffect = new EntityAction() { damage = 1, uniqueMessage = "Probe lands on {0}.", ignoreVagueMessages = true, ignoreStealth = true, priority = 0, animationPrefab = ServiceLocator.instance.Get<GameManager>().landOnMineAnimation, sound = ServiceLocator.instance.Get<GameManager>().landOnMineSound };
        else landOnEffect = null;
    }

    public void SetInteractable(bool interactable, bool includeRevealed = false)
    {
        // A revealed tile stays unclickable unless includeRevealed is set; for example, passing
        // true on a revealed tile with includeRevealed false still disables it.
        button.interactable = interactable && (!IsRevealed() || includeRevealed);
        if (IsRevealed()) upperHighlight.enabled = false;
        UpdateInfoPanelEntry();
    }
    public bool IsInteractable() { return button.interactable; }

    public void DisplayLowerHighlight() { lowerHighlight.enabled = true; }
    public void DisplayUpperHighlight(Sprite sprite, InfoPanelData upperHighlightData)
    {
        upperHighlight.sprite = sprite;
        upperHighlight.enabled = true;
        this.upperHighlightData = upperHighlightData;
        UpdateInfoPanelEntry();
    }

    /// <summary>
    /// If a highlight is shown and icon is null or the same sprite, the highlight is cleared. A
    /// different icon replaces the existing one instead of clearing it.
    /// </summary>
    public void ToggleFlag(Sprite icon)
    {
        if (upperHighlight.enabled && (icon == null || upperHighlight.sprite == icon)) upperHighlight.enabled = false;
        else
        {
            upperHighlight.sprite = icon;
            upperHighlight.enabled = true;
        }
        // Any highlight left after toggling is recorded as a flag for the info panel.
        upperHighlightData = upperHighlight.enabled ? flagHighlightData : null;
        UpdateInfoPanelEntry();
    }

    public void OnHover()
    {
        minefield.OnTileHovered(this);
    }

    public void OnUnhover()
    {
        minefield.OnTileUnhovered(this);
    }

    public void OnClick()
    {
        minefield.OnTileClicked(this);
    }

    /// <summary>
    /// Works only while the button is interactable. A left click goes through the minefield, and a
    /// right click always uses the flag tool, whichever tool is active.
    /// </summary>
    public void OnPointerClick(BaseEventData data)
    {
        if (!GetComponent<Button>().interactable) return;
        var eventData = data as PointerEventData;
        if (eventData != null)
        {
            if (eventData.button == PointerEventData.InputButton.Left) OnClick();
            else if (eventData.button == PointerEventData.InputButton.Right) ServiceLocator.instance.Get<EquipmentManager>().flag.UseOnTile(this);
        }
    }

    /// <summary>
    /// A covered tile plays the chain-reveal clip. An already revealed tile passed with
    /// chainEvenIfRevealed spreads immediately, because RevealFromAnim returns early for it.
    /// </summary>
    public void ChainReveal(bool chainEvenIfRevealed = false)
    {
        if (IsRevealed() && !chainEvenIfRevealed) return;
        if (IsRevealed()) ChainRevealFromAnim();
        else anim.Play("TileChainReveal");
    }

    public void Reveal()
    {
        if (IsRevealed()) return;

        // A reveal asked for while any clip is playing is dropped, not queued.
        if (!anim.isPlaying)
        {
            anim.Play("TileReveal");
        }
    }

    /// <summary>
    /// A zero-radar tile that is not a mine spreads to every neighbour. Otherwise a structure
    /// spreads only to neighbours with no entity. The spread stops at tiles that are already
    /// revealed, which ends the recursion.
    /// </summary>
    public void ChainRevealFromAnim()
    {
        RevealFromAnim();
        if (IsZeroRadar() && !IsMine()) foreach (var t in adjacentTiles) t.ChainReveal();
        else if (IsStructure())
        {
            foreach (var t in adjacentTiles)
            {
                if (!t.IsMine() && !t.IsStructure()) t.ChainReveal();
            }
        }
    }

    public void RevealFromAnim()
    {
        // This guard makes repeated calls from overlapping chains harmless.
        if (IsRevealed()) return;
        cover.gameObject.SetActive(false);
        button.interactable = false;
        upperHighlight.enabled = false;
        // Revealing a structure counts as destroying it for the minefield's listeners.
        if (entitySO && entitySO.entityType == EntityType.STRUCTURE) minefield.onStructureDestroyed?.Invoke(this);
        if (entitySO) minefield.onEntityChangedOrRevealed?.Invoke(entitySO, this);
        UpdateDisplay();
        UpdateInfoPanelEntry();
        minefield.shouldUpdateDisplay = true;
    }

    public void Unreveal()
    {
        // The mine animator is stopped even if the tile is already covered.
        mineAnim.enabled = false;
        if (!IsRevealed()) return;
        cover.gameObject.SetActive(true);
        if (entitySO && entitySO.entityType == EntityType.STRUCTURE) minefield.shouldUpdateDisplay = true;
        if (entitySO) minefield.onEntityChangedOrRevealed?.Invoke(entitySO, this);
        UpdateInfoPanelEntry();
        minefield.UpdateUnrevealedTileCount();
    }

    /// <summary>
    /// For a revealed tile, the panel shows the entity; failing that, special radar data or the
    /// generic radar text if non-zero; otherwise empty data. A covered tile shows its highlight
    /// data, or "Unrevealed" when it has none.
    /// </summary>
    public void UpdateInfoPanelEntry()
    {
        infoPanelEntry.ClearData();
        if (IsRevealed())
        {
            if (entitySO != null) infoPanelEntry.SetDataSource(entitySO);
            else if (!IsZeroRadar())
            {
                if (specialRadarDisplay != null) infoPanelEntry.data = specialRadarDisplay.GetSpecialInfoData();
                else infoPanelEntry.SetData(radarInfoPanelData);
            }
            else infoPanelEntry.SetData(emptyInfoPanelData);
        }
        else infoPanelEntry.SetData(upperHighlightData ?? unrevealedInfoPanelData);
        // The active tool's action text appears only while the tile can be clicked.
        infoPanelEntry.overrideActionText = button.interactable ? ServiceLocator.instance.Get<EquipmentManager>().activeTool.equippedActionText : null;
    }

    public void ClearLowerHighlight() { lowerHighlight.enabled = false; }
    public void ClearOverlays()
    {
        lowerHighlight.enabled = false;
        upperHighlight.enabled = false;
        upperHighlightData = null;
    }

    public bool IsInActionRange(Tile playerTile, bool stealth = false, bool isHazardView = false)
    {
        if (!IsActive() || attackEffect == null) return false;
        return attackEffect.IsInRange(this, playerTile, stealth, isHazardView);
    }

    /// <summary>
    /// The primary attack is checked first. The logic's secondary action is considered only when
    /// the tile is active and has a primary attack effect, so an entity with only a secondary
    /// action returns null.
    /// </summary>
    public EntityAction GetActionIfInRange(Tile playerTile, bool stealth = false)
    {
        if (!IsActive() || attackEffect == null) return null;
        if (IsInActionRange(playerTile, stealth)) return attackEffect;
        if (logic != null && logic.GetSecondaryAction() != null)
        {
            var secondaryAction = logic.GetSecondaryAction();
            if (secondaryAction.IsInRange(this, playerTile, stealth)) return secondaryAction;
        }
        return null;
    }

    public EntityAction GetLandOnTileResult()
    {
        return landOnEffect;
    }

    /// <summary>
    /// Returns false when the tile has no logic object.
    /// </summary>
    public bool OnResolveAction(EntityAction action)
    {
        return logic != null && logic.OnResolveAction(action);
    }

    public string GetFancyName()
    {
        if (entitySO != null) return entitySO.GetFancyName();
        return "Empty Tile";
    }

    public void ClearRadar()
    {
        radarNumber = 0;
        specialRadarDisplay = null;
        UpdateRadarDisplay();
    }

    /// <summary>
    /// Amounts always add up. The special symbol is replaced only by a positive, strictly higher
    /// priority when ignoreSpecial is false: an existing priority of 2 is kept against 2 and
    /// replaced by 3. Nothing is redrawn here, so UpdateRadarDisplay must follow.
    /// </summary>
    public void AddEffectToRadarDisplay(RadarData effectToAdd, bool ignoreSpecial = false)
    {
        if (!ignoreSpecial && effectToAdd.specialPriority > 0 && (specialRadarDisplay == null || effectToAdd.specialPriority > specialRadarDisplay.specialPriority)) specialRadarDisplay = effectToAdd;
        radarNumber += effectToAdd.amount;
    }

    public void UpdateRadarDisplay()
    {
        // The number is hidden on tiles that hold an entity and on zero-radar tiles.
        radarText.enabled = !entitySO && !IsZeroRadar();
        if (specialRadarDisplay != null)
        {
            radarText.text = specialRadarDisplay.specialCharacter;
            radarText.color = specialRadarDisplay.specialColor;
        }
        else
        {
            radarText.text = radarNumber.ToString();
            radarText.color = ServiceLocator.instance.Get<Minefield>().GetRadarColor(radarNumber);
        }
        UpdateInfoPanelEntry();
    }

    public void ApplyRadarEffect()
    {
        // Passing ignoreBattery means revealed structures never add radar, while covered ones and
        // mines do.
        if (!IsActive(true)) return;
        // With Advanced Radar, diagonal neighbours still receive the amount but not the special
        // symbol; only cardinal ones may show it.
        if (radarEffect.reducedByAdvRadar && ServiceLocator.instance.Get<GameManager>().HasUpgrade("Advanced Radar"))
        {
            var cardinalTiles = ServiceLocator.instance.Get<Minefield>().GetCardinalTiles(this);
            foreach (var t in adjacentTiles) t.AddEffectToRadarDisplay(radarEffect, !cardinalTiles.Contains(t));
        }
        else
        {
            foreach (var t in adjacentTiles) t.AddEffectToRadarDisplay(radarEffect);
        }
        if (logic != null) logic.OnApplyRadarEffect();
    }
}
