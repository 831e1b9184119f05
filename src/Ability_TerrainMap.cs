/*
 * Ability that, when used, first spends a use and starts its cooldown through the base Use, then
 * reveals up to four randomly chosen mines that are still hidden.
 */
using System.Linq;
using UnityEngine;

public class Ability_TerrainMap : Ability
{
    InfoPanelData terrainMapHighlightData = new InfoPanelData("Mapped", "This tile is either a mine or a structure.", "", null, null);
    public override void Use()
    {
        base.Use();


        // Sorting by a random key shuffles the hidden mines, and Take(4) returns fewer when fewer
        // than four remain.
        var tiles = ServiceLocator.instance.Get<Minefield>().GetTiles(x => x.IsMine() && !x.IsRevealed()).ToList();
        var rnd = new System.Random();
        foreach (Tile t in tiles.OrderBy(x => rnd.Next()).Take(4).ToList())
        {
            t.ChainReveal(false);
        }
    }
}
