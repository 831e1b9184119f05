/// <summary>
/// Mortar logic that cycles through the entity's first three attack effects. Each resolved action
/// other than landing on the tile moves a counter 0, 1, 2, 0 and sets that attack. The counter
/// starts at 0, so the first resolved action sets effect 1. It never asks for the pause.
/// </summary>
public class MortarLogic : EntityLogic
{
    private const int maxMortarTimer = 2;

    private int mortarTimer;

    public MortarLogic(Tile tile) : base(tile)
    {
        mortarTimer = 0;
    }

    public override bool OnResolveAction(EntityAction action)
    {
        if (action == tile.GetLandOnTileResult())
        {
            return false;
        }

        mortarTimer = (mortarTimer + 1) % (maxMortarTimer + 1);
        tile.SetAttackEffect(tile.entitySO.attackEffects[mortarTimer]);

        return false;
    }
}
