/*
 * Probe version of the equipment button: it also swaps its icon when a probe type is equipped and
 * shows how many turns the active probe type has left.
 */
using TMPro;
using UnityEngine;

public class EquipmentButton_Probe : EquipmentButton
{
    [SerializeField] private TextMeshProUGUI probeTypeTurnsLeftText;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribes after the base setup; OnDisable removes the same handler after the base
        // teardown.
        ServiceLocator.instance.Get<EquipmentManager>().OnEquipProbeType += OnEquipProbeType;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ServiceLocator.instance.Get<EquipmentManager>().OnEquipProbeType -= OnEquipProbeType;
    }

    public void OnEquipProbeType(ProbeType type)
    {
        icon.sprite = type.sprite;
    }

    public override void UpdateDisplay()
    {
        base.UpdateDisplay();

        // The equipment must be a Tool_Probe. With no active probe type the turns label is left as
        // it was.
        if (((Tool_Probe)equipment).activeProbeType == null) { return; }

        // A count of 99 or more hides the label.
        probeTypeTurnsLeftText.gameObject.SetActive(((Tool_Probe)equipment).activeProbeType.turnsLeft < 99);
        probeTypeTurnsLeftText.text = ((Tool_Probe)equipment).activeProbeType.turnsLeft.ToString();
    }
}
