/*
 * Service that tracks all enabled equipment, the active tool and whether the first shot is still
 * pending. Each item registers in its OnEnable, which subscribes its reset and end-turn handlers
 * to this manager's events. Start caches the probe and the flag, so they must have registered
 * before it runs, and then equips the default tool. Switching tools unequips the old one, moves
 * the no-uses handler to the new one and refreshes minefield interactivity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentManager : MonoBehaviour, IService
{
    [SerializeField] private Tool defaultEquipment;
    public Tool activeTool { get; private set; }

    public Tool_Probe probe { get; private set; }
    public Tool_Flag flag { get; private set; }

    [SerializeField] private GameObject lastProbeLocationCursor;
    
    public bool isFirstShot { get; private set; }

    private readonly List<Equipment> equipment = new List<Equipment>();

    public SoundClip quietEquipSound;


    public Action<ProbeType> OnEquipProbeType;
    public Action OnEndTurn;
    public Action OnResetEquipment;

    public void Awake()
    {
        ServiceLocator.instance.Add(this);
    }
    private void Start()
    {
        // Relies on the items' OnEnable having run before Start; if no item matches, this stays
        // null.
        probe = GetEquipment<Tool_Probe>();
        flag = GetEquipment<Tool_Flag>();

        EquipDefaultTool();
    }
    public void AddEquipment(Equipment eqp)
    {
        equipment.Add(eqp);
        OnResetEquipment += eqp.ResetValues;
        OnEndTurn += eqp.OnEndTurn;
    }
    public void RemoveEquipment(Equipment eqp)
    {
        equipment.Remove(eqp);
        OnResetEquipment -= eqp.ResetValues;
        OnEndTurn -= eqp.OnEndTurn;
    }

    public T GetEquipment<T>() where T : Equipment
    {
        // Returns the first registered item of type T, subclasses included, or null.
        return equipment.Find(x => x is T) as T;
    }

    public void ResetLevel()
    {
        // A new level starts before the first shot, so items marked unavailableTillFirstShot are
        // blocked again.
        isFirstShot = true;
        lastProbeLocationCursor.gameObject.SetActive(false);

        EquipDefaultTool();
        probe.SetToDefaultActiveProbeType();

        // Reset is raised last, after the default tool and probe type are restored, so the change
        // events it causes redraw the buttons with the final state.
        OnResetEquipment?.Invoke();
    }

    public void EquipDefaultTool()
    {
        EquipTool(defaultEquipment);
    }

    public void EquipTool(Tool tool)
    {
        // Equipping the tool that is already active skips unequip and equip but still refreshes
        // the minefield.
        if (activeTool != tool)
        {
            Tool oldTool = activeTool;
            activeTool = tool;

            if (oldTool)
            {
                oldTool.OnUnequip();
                oldTool.OnNoUsesLeft -= EquipDefaultTool;
            }

            activeTool.OnEquip();
            // When the active tool runs out of uses the manager falls back to the default tool;
            // this subscription always follows the active tool.
            activeTool.OnNoUsesLeft += EquipDefaultTool;
        }

        ServiceLocator.instance.Get<Minefield>().UpdateInteractable();
    }

    public void EndTurn()
    {
        // Ending a turn clears the first-shot flag before the equipment cooldowns tick down.
        isFirstShot = false;
        OnEndTurn?.Invoke();
    }

    public void UseActiveTool(Tile t)
    {
        activeTool.UseOnTile(t);
    }

    public void SetProbeLocationCursor(Vector3 pos)
    {
        lastProbeLocationCursor.gameObject.SetActive(true);
        lastProbeLocationCursor.transform.position = pos;
    }
}
