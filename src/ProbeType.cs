/*
 * Base for probe variants that are equipped through EquipmentManager's probe. A click calls
 * TryEquip, which hands this type to the probe only when the probe allows it. Use starts a
 * countdown of maxTurnsLeft and hooks ReduceTurnsLeft to OnEndTurn, and OnUnequip has to remove
 * that hook or the countdown keeps running. Subclasses set their turn count in Awake and override
 * GetHP and IsStealth.
 */
using System;
public abstract class ProbeType : Equipment
{
    protected int maxTurnsLeft = 5;
    private bool initialized;
    public int turnsLeft { get; protected set; }

    public Action<int> OnTurnsLeftChanged;
    public Action OnNoTurnsLeft;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Same guard as in other equipment: the first subscription waits for Start, because
        // OnEnable runs before it.
        if (initialized)
            ServiceLocator.instance.Get<EquipmentManager>().OnEquipProbeType += HandleProbeTypeEquipped;
    }

    private void Start()
    {
        initialized = true;
        ServiceLocator.instance.Get<EquipmentManager>().OnEquipProbeType += HandleProbeTypeEquipped;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ServiceLocator.instance.Get<EquipmentManager>().OnEquipProbeType -= HandleProbeTypeEquipped;
    }

    private void HandleProbeTypeEquipped(ProbeType _)
    {
        // Any probe type being equipped refreshes this one's display, since whether it can be used
        // depends on the probe's current type.
        OnValuesChanged?.Invoke();
    }

    public override void OnClick()
    {
        TryEquip();
    }

    public virtual bool TryEquip()
    {
        var probeTool = ServiceLocator.instance.Get<EquipmentManager>().probe;
        if (!probeTool.CanEquipProbeType()) return false;
        probeTool.EquipProbeType(this, false);
        return true;
    }

    public override void Use()
    {
        base.Use();
        SetTurnsLeft(maxTurnsLeft);

        ServiceLocator.instance.Get<EquipmentManager>().OnEndTurn += ReduceTurnsLeft;
    }

    public virtual void OnUnequip()
    {
        ServiceLocator.instance.Get<EquipmentManager>().OnEndTurn -= ReduceTurnsLeft;
    }

    private void SetTurnsLeft(int value)
    {
        turnsLeft = value;
        OnTurnsLeftChanged?.Invoke(turnsLeft);
    }

    protected virtual void ReduceTurnsLeft()
    {
        SetTurnsLeft(turnsLeft - 1);
        // Because the hook stays until OnUnequip, OnNoTurnsLeft fires again on every later turn
        // while the count is zero or below.
        if (turnsLeft <= 0) OnNoTurnsLeft?.Invoke();
    }

    public override bool CanUseSpecialConditions()
    {
        return ServiceLocator.instance.Get<EquipmentManager>().probe.CanEquipProbeType();
    }

    public override bool CanUseSpecialConditions(out string conditionText)
    {
        var hasConditions = CanUseSpecialConditions();
        conditionText = hasConditions ? null : "Another probe type is already equipped";
        return hasConditions;
    }

    public virtual int GetHP()
    {
        return 1;
    }

    public virtual bool IsStealth()
    {
        return false;
    }
}
