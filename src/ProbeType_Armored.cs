/*
 * Probe type with a 5-turn countdown and 2 HP; each GetHP call also adds an Armored entry with an
 * info panel to the EventLog.
 */
using UnityEngine;

public class ProbeType_Armored : ProbeType
{
    public Sprite halfShieldSprite;
    public Color shieldColor;

    private void Awake()
    {
        maxTurnsLeft = turnsLeft = 5;
    }

    public override int GetHP()
    {
        ServiceLocator.instance.Get<EventLog>()
                      .AddEntry(
                                "<color=#3399FF><sprite name=ShieldIcon0002>Armored (1 hit)</color>",
                                new InfoPanelData("Armored", "This probe can survive 1 hit without being destroyed.",
                                                  "", halfShieldSprite, shieldColor));

        return 2;
    }
}
