/// <summary>
/// Mine logic that, whenever radar is applied, adds this tile's radar effect to every tile adjacent
/// to the tile opposite this one in the minefield.
/// </summary>
public class MirrorMineLogic : EntityLogic
{
    public MirrorMineLogic(Tile tile) : base(tile)
    {

    }

    public override void OnApplyRadarEffect()
    {
        base.OnApplyRadarEffect();

        Minefield minefield = ServiceLocator.instance.Get<Minefield>();

        var oppositeTile = minefield.GetOppositeTile(tile);
        var adjacentTiles = minefield.GetAdjacentTiles(oppositeTile);

        foreach (var t in adjacentTiles)
        {
            t.AddEffectToRadarDisplay(tile.radarEffect);
        }
    }
}
