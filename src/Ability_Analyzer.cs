/*
 * Marks one unrevealed tile on the minefield with the ability's sprite and an info panel. It
 * prefers unrevealed structures, then unrevealed zero-radar tiles that hold no mine, then any
 * unrevealed tile that holds no mine.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ability_Analyzer : Ability
{
	public override void Use()
	{
		base.Use();
		Minefield minefield = ServiceLocator.instance.Get<Minefield>();

		List<Tile> interestingTiles = minefield.GetTiles(t => t.IsStructure() && !t.IsRevealed());
		// Second best interesting tiles are safe, 0 radar tiles
		if (interestingTiles.Count == 0)
		{
			interestingTiles = minefield.GetTiles(t => t.IsZeroRadar() && !t.IsMine() && !t.IsRevealed());
		}
		// Third best tiles are just safe tiles
		if (interestingTiles.Count == 0)
		{
			interestingTiles = minefield.GetTiles(t => !t.IsMine() && !t.IsRevealed());
		}

		// The integer overload of Random.Range excludes its upper bound, so the index lies in
		// 0..Count-1, picking uniformly among the tiles of the first tier that had any.
		interestingTiles[UnityEngine.Random.Range(0, interestingTiles.Count)].DisplayUpperHighlight(sprite, analyzerHighlightData);
	}
	
	private InfoPanelData analyzerHighlightData = new InfoPanelData(
		"Analyzed",
		"Analyzer recommends firing your probe here. Doesn't account for ranged attacks.",
		"",
		null, null);

}
