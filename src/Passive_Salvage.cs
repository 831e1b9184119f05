/// <summary>
/// Equipment that, on each CheckLoseProbe raised by GameManager, spends one of its uses and returns
/// false while it is active and has uses left, otherwise true, and logs each save to the EventLog.
/// </summary>
public class Passive_Salvage : Equipment
{
    private bool initialized;

    protected override void OnEnable()
    {
        base.OnEnable();
        // In Unity, OnEnable runs before Start on the first enable, so subscribing here only after
        // Start prevents a double subscription.
        if (initialized)
            ServiceLocator.instance.Get<GameManager>().CheckLoseProbe += CheckLoseProbe;
    }

    private void Start()
    {
        initialized = true;
        ServiceLocator.instance.Get<GameManager>().CheckLoseProbe += CheckLoseProbe;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (initialized)
            ServiceLocator.instance.Get<GameManager>().CheckLoseProbe -= CheckLoseProbe;
    }

    public bool CheckLoseProbe()
    {
        if (uses > 0 && gameObject.activeInHierarchy)
        {
            Use();
            return false;
        }

        return true;
    }

    public override void Use()
    {
        base.Use();
        ServiceLocator.instance.Get<EventLog>()
                      .AddEntry("<color=#3399FF><b>Probe saved by Salvage.</b></color>");
    }
}
