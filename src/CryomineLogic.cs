/*
 * Entity logic for a cryomine that stays active only while cryo cells power it. It listens to the
 * minefield's structure-destroyed and recycling events and rechecks the cryo cell counts and
 * battery state on each one. Once it finds no power, it swaps in a radar effect of amount 1 and an
 * attack with no range pattern, and it stays in that state. The finalizer detaches both handlers.
 */
using UnityEngine;

public class CryomineLogic : EntityLogic
{
    RadarData inactiveRadarData;
    EntityAction inactiveAttackData;
    private bool cryoActive = true;
    /// <summary>
    /// Stored so that the same delegate instance can be removed in the finalizer; a new lambda
    /// would not match the subscribed one.
    /// </summary>
    private readonly UnityEngine.Events.UnityAction onRecyclingListener;

    public CryomineLogic(Tile tile) : base(tile)
    {
        var minefield = ServiceLocator.instance.Get<Minefield>();
        minefield.onStructureDestroyed += OnAnyStructureDestroyedOrRemoved;
        // This wrapper is needed because onRecycling passes no tile; the handler's tile parameter
        // defaults to null.
        onRecyclingListener = () => OnAnyStructureDestroyedOrRemoved();
        minefield.onRecycling += onRecyclingListener;

        inactiveRadarData = new RadarData() { amount = 1 };
        inactiveAttackData = new EntityAction() { pattern = RangePattern.NONE };
    }

    ~CryomineLogic()
    {
        // The locator and the minefield are both tested before unsubscribing, since either may
        // already be gone when the finalizer runs.
        if (ServiceLocator.instance && ServiceLocator.instance.Get<Minefield>())
        {
            var minefield = ServiceLocator.instance.Get<Minefield>();
            minefield.onStructureDestroyed -= OnAnyStructureDestroyedOrRemoved;
        }

        if (ServiceLocator.instance && ServiceLocator.instance.Get<Minefield>())
        {
            var minefield = ServiceLocator.instance.Get<Minefield>();
            minefield.onRecycling -= onRecyclingListener;
        }
    }

    public void OnAnyStructureDestroyedOrRemoved(Tile destroyedTile = null)
    {
        var minefield = ServiceLocator.instance.Get<Minefield>();
        // After deactivation this flag stays false, so later events change nothing.
        if (cryoActive)
        {
            // Deactivates when no cryo cells remain, or when the count taken with the true flag is
            // zero and the battery is not active.
            if (minefield.GetEntityCount("Cryo Cell") == 0 || (minefield.GetEntityCount("Cryo Cell", true) == 0 && minefield.isBatteryActive == false))
            {
                tile.SetRadarEffect(inactiveRadarData);
                tile.SetAttackEffect(inactiveAttackData);

                cryoActive = false;
            }
        }
    }
}
