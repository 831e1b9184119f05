using UnityEngine;

public class Tool_Scanner : Tool
{
	private void Awake()
	{
		tileInteractableCondition = (Tile t) => {
			// Find returns a Tile, and the implicit Unity object-to-bool conversion treats a
			// missing result as false. Usable on an unrevealed tile or on a revealed tile with an
			// unrevealed neighbour.
			return !t.IsRevealed() || t.adjacentTiles.Find((Tile at) => { return !at.IsRevealed(); });
		};
	}
	public override void UseOnTile(Tile t)
	{
		base.UseOnTile(t);
		// The structure is triggered before ChainReveal, because the IsRevealed check would fail
		// afterwards.
		if (t.IsStructure() && !t.IsRevealed())
		{
			StartCoroutine(t.GetLandOnTileResult().ResolveEntityAction(t, t));
		}
		t.ChainReveal();

		// We could do this on another manager, however the scaanner approach means you can't
		// trigger a structure without triggering its neighbours, so it makes sense to put the
		// activation here.
		foreach (Tile at in t.adjacentTiles)
		{
			if (at.IsStructure() && !at.IsRevealed())
			{
				StartCoroutine(at.GetLandOnTileResult().ResolveEntityAction(at, t));
			}

			at.ChainReveal();
		}
	}
}
