/*
 * Proximity mine with three states. It starts out detecting, arms when its first attack effect
 * resolves and switches to the second effect. Any action resolved later reveals it, clears its
 * attack and marks it exploded. While armed it offers the third attack effect as a secondary
 * action. SetState refreshes the tile display and plays the matching mine animation.
 */
using UnityEngine;

public class ProximityMineLogic : EntityLogic
{
    private enum ProximityMineState { DETECTING, ARMED, EXPLODED };

    private ProximityMineState state = ProximityMineState.DETECTING;

    public ProximityMineLogic(Tile tile) : base(tile)
    {
        // Called in the constructor so the display matches the starting state; no animation plays
        // for DETECTING.
        SetState(ProximityMineState.DETECTING);
    }

    public override EntityAction GetSecondaryAction()
    {
        if (state == ProximityMineState.ARMED)
        {
            return tile.entitySO.attackEffects[2];
        }

        return base.GetSecondaryAction();
    }

    public override bool OnResolveAction(EntityAction action)
    {
        if (state == ProximityMineState.DETECTING && action == tile.entitySO.attackEffects[0])
        {
            SetState(ProximityMineState.ARMED);
            tile.SetAttackEffect(tile.entitySO.attackEffects[1]);
        }
        else if (state == ProximityMineState.ARMED)
        {
            // Any action that resolves while the mine is armed sets it off, the secondary action
            // included.
            tile.Reveal();
            tile.SetAttackEffect(null);
            SetState(ProximityMineState.EXPLODED);
        }

        // Never asks the caller to pause after the action.
        return false;
    }

    private void SetState(ProximityMineState newState)
    {
        state = newState;
        tile.UpdateDisplay();

        if (newState == ProximityMineState.ARMED)
        {
            tile.mineAnim.enabled = true;
            tile.mineAnim.Play("ProxyMineBeeping");
        }

        if (newState == ProximityMineState.EXPLODED)
        {
            tile.mineAnim.enabled = true;
            tile.mineAnim.Play("ProxyMineInactive");
        }
    }
}
