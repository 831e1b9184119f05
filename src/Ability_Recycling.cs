/*
 * Removes the entity from every revealed tile, then raises the minefield's onRecycling event once,
 * after all removals, if anything is subscribed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ability_Recycling : Ability
{
	public override void Use()
	{
		base.Use();
		Minefield minefield = ServiceLocator.instance.Get<Minefield>();

		List<Tile> revealedTiles = minefield.GetTiles(t => t.IsRevealed());
		foreach (Tile tile in revealedTiles)
		{
			tile.RemoveEntity();
		}
		minefield.onRecycling?.Invoke();
	}
}
