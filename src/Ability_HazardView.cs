/*
 * Gives a lower highlight to every tile that some attacker can reach, by testing each attacker
 * against every tile; a tile covered by several attackers gets the call once per attacker.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ability_HazardView : Ability
{
	public override void Use()
	{
		base.Use();
		Minefield minefield = ServiceLocator.instance.Get<Minefield>();
		List<Tile> attackers = minefield.GetTiles(t => t.IsAttacker());
		List<Tile> allTiles = minefield.GetTiles();
		foreach (Tile attacker in attackers)
		{
			foreach (Tile tile in allTiles)
			{
				if (attacker.IsInActionRange(tile))
				{
					tile.DisplayLowerHighlight();
				}
			}
		}
	}
}
