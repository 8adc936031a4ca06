/// <summary>
/// A cell coordinate on the board: X from the left, Y from the bottom.
/// </summary>
public class Point
{
	public int X;
	public int Y;

	public Point(int x, int y)
	{
		X = x;
		Y = y;
	}
}

public enum GAME_STATE { PLAY, CLEAR }

/// <summary>
/// EMPTY is no cell at all (it blocks lines); DEFAULT is a cell that can hold a colour tile.
/// </summary>
public enum TILETYPE { EMPTY, DEFAULT }

public enum CLEAR_RESULT { LEVELSCENE, MAINSCENE, NEXTLEVEL, RETRY }

public enum ITEM { STOP, STOP_INFINITE, BOMB }
