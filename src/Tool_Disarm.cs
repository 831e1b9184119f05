/*
 * Lets the player target covered tiles and mines. On a mine it logs the result, removes the entity
 * and chain-reveals the tile; anything else logs a failure, and Use still runs.
 */
using UnityEngine;

public class Tool_Disarm : Tool
{
    private void Awake()
    {
        tileInteractableCondition = (Tile t) => { return !t.IsRevealed() || t.IsMine(); };
    }

    public override void UseOnTile(Tile t)
    {
        base.UseOnTile(t);
        if (t.IsMine())
        {
            ServiceLocator.instance.Get<EventLog>().AddEntry("Disarmed " + t.GetFancyName() + ".");
            t.RemoveEntity();
            t.ChainReveal();
        }
        else ServiceLocator.instance.Get<EventLog>().AddEntry("Disarm failed - not a mine.");
    }
}
