/// <summary>
/// Plain probe type with 1 HP, no stealth and a 999-turn countdown.
/// </summary>
public class ProbeType_Normal : ProbeType
{
    private void Awake()
    {
        maxTurnsLeft = turnsLeft = 999;
    }
}
