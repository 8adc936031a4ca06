/*
 * Passes mouse down and up on this tile to the Board set by SetTile.
 */
using UnityEngine;
using Holoville.HOTween;

public class Tile : BMRecycler
{
	Board BD;

	public void SetTile(Board bd)
	{
		BD = bd;
	}

// Tile 클릭시===============
	void OnMouseDown()
	{
		BD.OnMouseDown(this);
	}

	void OnMouseUp()
	{
		BD.OnMouseUp(this);
	}
}
