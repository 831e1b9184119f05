/*
 * Flag tool for covered tiles. Its equipment icon sprite is the marker toggled onto a tile, and
 * resetting values restores that icon from sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tool_Flag : Tool
{
    [SerializeField] private Image equipmentIcon;
    private void Awake()
    {
        tileInteractableCondition = (Tile t) => { return !t.IsRevealed(); };
    }

    public Sprite GetFlagIcon()
    {
        return equipmentIcon.sprite;
    }

    public void SetFlagIcon(Sprite icon)
    {
        equipmentIcon.sprite = icon;
    }

    public override void UseOnTile(Tile t)
    {
        base.UseOnTile(t);
        t.ToggleFlag(equipmentIcon.sprite);
    }

    public override void ResetValues()
    {
        base.ResetValues();
        SetFlagIcon(sprite);
    }
}
