/*
 * Base for usable equipment with limited uses and a cooldown counted in turns. When enabled it
 * registers with the equipment manager, which then calls ResetValues on level reset and OnEndTurn
 * at each turn end. Use spends a use, restarts the cooldown and raises the change and no-uses
 * events. Buttons and the manager listen to these events.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Equipment : MonoBehaviour, IHasInfoPanelData
{
    public string eqpName;
    [Multiline]
    public string description;
    public string actionText;
    [HideInInspector]
    public string cActionText;
    public Sprite sprite;
    public bool unavailableTillFirstShot = false;

    public int maxUses;
    public int uses { get; private set; }

    public int maxCooldown;
    public int cooldown { get; private set; }

    public SoundClip useSound;

    public System.Action OnValuesChanged;

    public System.Action OnNoUsesLeft;

    protected virtual void OnEnable()
    {
        ServiceLocator.instance.Get<EquipmentManager>().AddEquipment(this);
    }

    protected virtual void OnDisable()
    {
        ServiceLocator.instance.Get<EquipmentManager>().RemoveEquipment(this);
    }

    public virtual void ResetValues()
    {
        uses = maxUses;
        cooldown = 0;

        OnValuesChanged?.Invoke();
    }

    public void OnEndTurn()
    {
        // Cooldown drops each turn with no floor and can go negative; readiness checks use
        // cooldown <= 0.
        cooldown--;
        OnValuesChanged?.Invoke();
    }

    public virtual bool CanUseSpecialConditions() { return true; }

    /// <summary>
    /// This overload also returns the reason text that is shown when use is blocked; subclasses
    /// override both overloads together.
    /// </summary>
    public virtual bool CanUseSpecialConditions(out string conditionText)
    {
        conditionText = null;
        return true;
    }

    public virtual void Use()
    {
        if (useSound)
        {
            useSound.PlaySound();
        }

        uses--;
        // Cooldown restarts at its maximum, so with maxCooldown 3 the button reads Ready in 3
        // turns until end-of-turn calls count it down.
        cooldown = maxCooldown;

        OnValuesChanged?.Invoke();

        // Fires at zero or below; the manager uses this to switch back to the default tool.
        if (uses <= 0)
        {
            OnNoUsesLeft?.Invoke();
        }
    }

    public virtual void OnClick() { }

    public virtual InfoPanelData GetInfoPanelData()
    {
        return new InfoPanelData(eqpName, description, cActionText, sprite, Color.cyan);
    }
}
