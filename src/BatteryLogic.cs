/*
 * Entity logic for a battery tile. Landing on the tile logs that revealed structures lose power.
 * The constructor subscribes to the minefield's structure-destroyed event, and the handler reacts
 * only when this battery's own tile is destroyed. It then refreshes the display and land-on effect
 * of every other structure tile, in random order with a short delay between tiles.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class BatteryLogic : EntityLogic
{
    public BatteryLogic(Tile tile) : base(tile)
    {
        var minefield = ServiceLocator.instance.Get<Minefield>();
        minefield.onStructureDestroyed += OnAnyStructureDestroyed;
    }

    public override bool OnResolveAction(EntityAction action)
    {
        // Only the tile's land-on action is handled here; returning true makes
        // EntityAction.ResolveEntityAction wait its half-second pause.
        if (action != tile.GetLandOnTileResult())
        {
            return false;
        }

        ServiceLocator.instance.Get<EventLog>().AddEntry("<color=\"yellow\">Revealed structures lose power.</color>");

        return true;
    }

    public void OnAnyStructureDestroyed(Tile destroyedTile)
    {
        // The event fires for every destroyed structure, so any tile other than this battery is
        // ignored.
        if(tile != destroyedTile)
        {
            return;
        }

        // The coroutine runs on the tile's MonoBehaviour because EntityLogic is a plain class and
        // cannot start coroutines.
        tile.StartCoroutine(UpdateDisplayTimed());
    }

    private IEnumerator UpdateDisplayTimed()
    {
        yield return new WaitForSeconds(0.4f); //Add delay as previous tile looks active during destruction animation.

        var allTiles = Utils.Shuffle(ServiceLocator.instance.Get<Minefield>().GetTiles().ToList());

        foreach (var x in allTiles)
        {
            if (x.entitySO == null || x.entitySO.entityType != EntityType.STRUCTURE || x == tile)
            {
                continue;
            }

            x.UpdateDisplay();
            x.UpdateLandOnTileEffect();

            // The delay staggers the refresh: ten other structures finish about 0.8 s after the
            // first 0.4 s wait.
            yield return new WaitForSeconds(0.08f);
        }
    }
}
