using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// One cell of the WIDTH x HEIGHT grid. A cell is either no cell (TILETYPE.EMPTY) or a cell with a
/// pooled DefaultTile that forwards touches here, and may hold a pooled ColorTile on top.
/// </summary>
public class Board
{
	GameManager GM;
	Point point;
	Vector3 localPosition;
	DefaultTile defaultTile;
	ColorTile colorTile;

	public Board(GameManager gm, Point pt, Vector3 pos)
	{
		GM = gm;
		point = pt;
		localPosition = pos;
	}

	public int X { get { return point.X; } }
	public int Y { get { return point.Y; } }
	public int ColorIndex { get; private set; }
	public ColorTile ColorTile { get { return colorTile; } }
	public DefaultTile DefaultTile { get { return defaultTile; } }
	public TILETYPE TileType { get; private set; }
	public bool IsWaitSpawn { get; private set; }
	public Vector3 LocalPosition { get { return localPosition; } }

	public Board Up { get { return GM[X, Y + 1]; } }
	public Board Down { get { return GM[X, Y - 1]; } }
	public Board Left { get { return GM[X - 1, Y]; } }
	public Board Right { get { return GM[X + 1, Y]; } }

	#region nearest colour tile in each direction

	// Passes empty cells; a no-cell or the edge ends the line with nothing.
	static Board Nearest(Board from, System.Func<Board, Board> step)
	{
		for (Board bd = step(from); bd != null; bd = step(bd))
		{
			if (bd.TileType == TILETYPE.EMPTY)
				return null;
			if (bd.ColorTile != null)
				return bd;
		}
		return null;
	}

	public Board GetUpBoard() { return Nearest(this, b => b.Up); }
	public Board GetDownBoard() { return Nearest(this, b => b.Down); }
	public Board GetLeftBoard() { return Nearest(this, b => b.Left); }
	public Board GetRightBoard() { return Nearest(this, b => b.Right); }

	#endregion

	#region touch

	public void OnMouseDown(Tile tile)
	{
		GM.OnClickTile(point);
	}

	public void OnMouseUp(Tile tile)
	{
		GM.OnClickUp(point);
	}

	#endregion

	#region setup

	/// <summary>
	/// Forgets the tiles; the containers' pooled objects are handed back by the game manager.
	/// </summary>
	public void ResetBoard()
	{
		defaultTile = null;
		colorTile = null;
		ColorIndex = 0;
		TileType = TILETYPE.EMPTY;
		IsWaitSpawn = false;
	}

	/// <summary>
	/// -2 no cell, -1 an empty cell, 0 a random colour, 1..8 that colour. The penalty form drops a
	/// colour from 1..ColorCount into an empty cell.
	/// </summary>
	public void SetupBoard(int type, bool penalty = false)
	{
		if (type == -2)
		{
			TileType = TILETYPE.EMPTY;
			return;
		}

		TileType = TILETYPE.DEFAULT;
		if (defaultTile == null)
		{
			defaultTile = BMPool.GetItem<DefaultTile>("DefaultTile", GM.containerD.transform);
			defaultTile.SetTile(this);
			defaultTile.transform.localPosition = localPosition;
		}

		if (type == -1)
			return;

		if (penalty)
			ColorIndex = Random.Range(1, GM.ColorCount + 1);
		else
			ColorIndex = (type == 0) ? GM.GetRandomColor() : type;

		ColorTile tile = BMPool.GetItem<ColorTile>("ColorTile", GM.containerC.transform);
		tile.SetColor(ColorIndex);
		tile.transform.localPosition = localPosition;
		colorTile = tile;

		if (penalty)
		{
			IsWaitSpawn = true;
			Vector3 from = localPosition;
			from.y += 2.0f;
			HOTween.From(tile.transform, 0.3f, new TweenParms().Prop("localPosition", from).OnComplete(() => {
				if (colorTile == tile)
					IsWaitSpawn = false;
			}));
		}
	}

	public void SetDefaultTileAlpha(float alpha)
	{
		if (defaultTile != null)
			defaultTile.GetComponentInChildren<tk2dSprite>().color = new Color(1f, 1f, 1f, alpha);
	}

	public void SetBlindMode()
	{
		if (colorTile != null)
			colorTile.SetColor(ColorIndex);
	}

	#endregion

	#region animation

	public void ShakeTile()
	{
		if (colorTile == null)
			return;

		Vector3 pos = colorTile.transform.localPosition;
		pos.x += 0.08f;
		HOTween.To(colorTile.transform, 0.05f, new TweenParms().Prop("localPosition", pos).Loops(20, LoopType.Yoyo).Id("shake"));
	}

	/// <summary>
	/// The colour tile leaves the cell at once; the detached tile shrinks and goes back to the pool.
	/// </summary>
	public void PopColorTile()
	{
		ColorTile tile = Detach();
		if (tile != null)
			HOTween.To(tile.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero).OnComplete(() => BMPool.Abandon(tile.gameObject)));
	}

	/// <summary>
	/// As PopColorTile, the tile rising as it goes.
	/// </summary>
	public void PopAndUpColorTile()
	{
		ColorTile tile = Detach();
		if (tile != null)
		{
			Vector3 pos = tile.transform.localPosition;
			pos.y += 1.0f;
			HOTween.To(tile.transform, 0.4f, new TweenParms().Prop("localPosition", pos).Prop("localScale", Vector3.zero).OnComplete(() => BMPool.Abandon(tile.gameObject)));
		}
	}

	ColorTile Detach()
	{
		ColorTile tile = colorTile;
		colorTile = null;
		ColorIndex = 0;
		IsWaitSpawn = false;
		if (tile != null)
		{
			Vector3 pos = tile.transform.position;
			tile.transform.parent = null;
			tile.transform.localPosition = pos;
		}
		return tile;
	}

	public void AnimationFail()
	{
		if (colorTile != null)
			colorTile.sprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	public void TurnOnGuide()
	{
		if (defaultTile != null)
			defaultTile.OnGuideDot();
	}

	public void TurnOnGuideLoop()
	{
		if (defaultTile != null)
			defaultTile.OnLoop();
	}

	public void TurnOnSquare()
	{
		if (defaultTile != null)
			defaultTile.OnSquare();
	}

	public void StopGuide()
	{
		if (defaultTile != null)
			defaultTile.OnStop();
	}

	#endregion
}
