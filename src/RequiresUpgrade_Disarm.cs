/// <summary>
/// Also shows the Disarm tool while free disarms remain, sets its maxUses to 3 when the upgrade is
/// owned and to the free disarm count otherwise, and then notifies listeners.
/// </summary>
public class RequiresUpgrade_Disarm : RequiresUpgrade
{
    public override bool GetVisible()
    {
        return base.GetVisible() || ServiceLocator.instance.Get<GameManager>().GetFreeDisarmCount() > 0;
    }

    public override void UpdateVisibility()
    {
        base.UpdateVisibility();
        GetComponent<Tool_Disarm>().maxUses =
                base.GetVisible() ? 3 : ServiceLocator.instance.Get<GameManager>().GetFreeDisarmCount();
        GetComponent<Tool_Disarm>().OnValuesChanged?.Invoke();
    }
}
