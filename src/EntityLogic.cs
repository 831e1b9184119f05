/// <summary>
/// Base for per-tile entity behaviour that holds the owning tile. Subclasses override hooks for a
/// secondary action, for action resolution (returning true asks ResolveEntityAction to pause), for
/// reveal and for radar application; by default each returns null or false or does nothing.
/// </summary>
public abstract class EntityLogic
{
    protected Tile tile;

    public EntityLogic(Tile tile)
    {
        this.tile = tile;
    }

    public virtual EntityAction GetSecondaryAction()
    {
        return null;
    }

    public virtual bool OnResolveAction(EntityAction action)
    {
        return false;
    }

    public virtual void OnRevealed()
    {

    }

    public virtual void OnApplyRadarEffect() { }
}
