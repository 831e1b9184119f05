/*
 * Base for equipment that becomes the active tool. Clicking it plays its sound and passes it to
 * EquipmentManager.EquipTool, and OnEquip sets the cursor. Subclasses set
 * tileInteractableCondition and extend UseOnTile, which by default only calls Use.
 */
using UnityEngine;

public abstract class Tool : Equipment
{
    public string equippedActionText;
    public GameObject cursor;
    public SoundClip equipSound;

    public System.Func<Tile, bool> tileInteractableCondition { get; protected set; }

    public override void OnClick()
    {
        equipSound.PlaySound();
        Equip();
    }

    public void Equip()
    {
        ServiceLocator.instance.Get<EquipmentManager>().EquipTool(this);
    }

    public void OnEquip()
    {
        OnValuesChanged?.Invoke();
        ServiceLocator.instance.Get<CursorManager>().SetActiveCursor(cursor);
        Debug.Log("Equipped " + this);
    }

    public void OnUnequip()
    {
        OnValuesChanged?.Invoke();
    }

    public virtual void UseOnTile(Tile t)
    {
        Use();
    }
}
