/// <summary>
/// Probe type with a 5-turn countdown that reports itself as stealth.
/// </summary>
public class ProbeType_Stealth : ProbeType
{
    private void Awake()
    {
        maxTurnsLeft = turnsLeft = 5;
    }
    public override bool IsStealth()
    {
        return true;
    }
}
