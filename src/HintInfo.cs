using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds pairs of same-colored tiles that can be joined along a clear straight or single-corner
/// path, and records the cell between or at the corner as a hint point.
/// </summary>
public class HintInfo : MonoBehaviour
{
	// Find Hint Info
	List<Board> colorList = new List<Board>();
	List<Board> hintBoard = new List<Board>();

	/// <summary>
	/// True only when no tile on the board has any reachable partner, so an empty list is always
	/// clear.
	/// </summary>
	public bool IsClear(List<Board> _board)
	{
		List<MatchData> matchlist = GetHintTile(_board);
		if(matchlist.Count > 0)
		{
			return false;
		}
		return true;
	}


	public List<Board> GetHintPoints(List<Board> _bd)
	{
		List<Board> points = new List<Board>();

		// hintBoard accumulates across FindMatchTile calls, so it must be emptied before each scan
		// or old hints would leak in.
		hintBoard.Clear();
		// colorList is a copy of the caller's list, so the caller's board is never changed here.
		colorList = new List<Board>(_bd);
		
		for(int i=0; i<_bd.Count; i++)
		{
			FindMatchTile(_bd[i]);
		}

		// Two tiles can produce the same middle cell, so duplicates are dropped here.
		for(int i=0; i<hintBoard.Count; i++)
		{
			if(!points.Contains(hintBoard[i]))
			{
				points.Add(hintBoard[i]);
			}
		}

		return points;
	}



	// hint 타일 찾기
	List<MatchData> GetHintTile(List<Board> _board)
	{
		List<MatchData> hintList = new List<MatchData>();
		colorList = new List<Board>(_board);
		for(int i=0; i<_board.Count; i++)
		{
			// A tile already placed in a pair is skipped, so each pair is counted once.
			if(IsContain(hintList, _board[i])) continue;
			List<Board> matchTile = FindMatchTile(_board[i]);
			if(matchTile.Count >= 2)
			{
				hintList.Add(new MatchData(matchTile));
			}
		}
		
		return hintList;
	}
	
	
	/// <summary>
	/// Stops at the first partner found, so the result holds either one tile or exactly two.
	/// </summary>
	List<Board> FindMatchTile(Board _bd)
	{
		List<Board> matchTile = new List<Board>();
		matchTile.Add(_bd);
		for(int i=0; i<colorList.Count; i++)
		{
			if(_bd.ColorIndex != colorList[i].ColorIndex) continue;
			
			// 같은 x축 찾기
			if(_bd.X == colorList[i].X)
			{
				//[up] 일때 같은 x축 찾기 
				if(_bd.Y > colorList[i].Y)
				{
					// A partner directly adjacent is skipped, since there is no cell between them
					// to hint.
					if(_bd.Down.Y == colorList[i].Y) // 바로 아래 컬러일때 넘어가기
					{
						continue;
					}
					if(!CheckObstacle(_bd, colorList[i], "down"))
					{
						continue;
					}					
				}
				//[down] 일때 같은 x축 찾기
				else if(_bd.Y < colorList[i].Y)
				{
					if(_bd.Up.Y == colorList[i].Y) // 바로 위 컬러일때 넘어가기
					{
						continue;
					}
					if(!CheckObstacle(_bd, colorList[i], "up"))
					{
						continue;
					}
				}
				else
				{
					continue;
				}
				
				// Y values are ints, so the division truncates; for Y 2 and 5 the hint cell is Y 3.
				hintBoard.Add(GameData.GM[new Point(_bd.X, (_bd.Y + colorList[i].Y)/2)]);
				matchTile.Add(colorList[i]);
				break;
			}
			// 같은 y축 찾기
			else if(_bd.Y == colorList[i].Y)
			{
				//[left] 일때 같은 y축 찾기 
				if(_bd.X > colorList[i].X)
				{
					if(_bd.Left.X == colorList[i].X) // 바로 왼쪽 컬러일때 넘어가기
					{
						continue;
					}
					if(!CheckObstacle(_bd, colorList[i], "left"))
					{
						continue;
					}		
				}
				//[right] 일때 같은 y축 찾기
				else if(_bd.X < colorList[i].X)
				{
					if(_bd.Right.X == colorList[i].X) // 바로 오른쪽 컬러일때 넘어가기
					{
						continue;
					}
					if(!CheckObstacle(_bd, colorList[i], "right"))
					{
						continue;
					}
				}
				else
				{
					continue;
				}
				
				hintBoard.Add(GameData.GM[new Point((_bd.X + colorList[i].X)/2, _bd.Y)]);
				matchTile.Add(colorList[i]);
				break;
			}
			
			// 컬러 타일이 아닌 경우인지 체크
			if(GameData.GM[new Point(_bd.X,colorList[i].Y)].ColorTile == null && GameData.GM[new Point(_bd.X,colorList[i].Y)].TileType != TILETYPE.EMPTY)
			{
				if(_bd.X > colorList[i].X)
				{
					if(!CheckObstacle(colorList[i], _bd, "right")) continue;
				}
				else
				{
					if(!CheckObstacle(colorList[i], _bd, "left")) continue;
				}
				
				if(_bd.Y > colorList[i].Y)
				{
					if(!CheckObstacle(_bd, colorList[i], "down")) continue;
				}
				else
				{
					if(!CheckObstacle(_bd, colorList[i], "up")) continue;
				}
				
				hintBoard.Add(GameData.GM[new Point(_bd.X,colorList[i].Y)]);
				matchTile.Add(colorList[i]);
				break;
			}
			if(GameData.GM[new Point(colorList[i].X, _bd.Y)].ColorTile == null && GameData.GM[new Point(colorList[i].X, _bd.Y)].TileType != TILETYPE.EMPTY)
			{
				if(_bd.X < colorList[i].X)
				 {
				 	if(!CheckObstacle(_bd, colorList[i], "right")) continue;
				 }
				 else
				 {
				 	if(!CheckObstacle(_bd, colorList[i], "left")) continue;
				 }
				
				 if(_bd.Y < colorList[i].Y)
				 {
				 	if(!CheckObstacle(colorList[i], _bd, "down")) continue;
				 }
				 else
				 {
				 	if(!CheckObstacle(colorList[i], _bd, "up")) continue;
				}
				
				hintBoard.Add(GameData.GM[new Point(colorList[i].X,_bd.Y)]);
				matchTile.Add(colorList[i]);
				break;
			}
		}
		return matchTile;
	}

	// 장애물 찾기
	bool CheckObstacle(Board moveBd, Board baseBd, string dir)
	{
		if(dir == "up")
		{
			for(Board bd = moveBd.Up; bd != null && bd.Y < baseBd.Y; bd = bd.Up)
			{
				// 다른 컬러가 나온다.
				if(bd.ColorTile != null)
				{
					return false;
				}
				
				// 장애물이 나온다.
				if(bd.TileType == TILETYPE.EMPTY)
				{
					return false;
				}
			}
		}
		else if(dir == "down")
		{
			for(Board bd = moveBd.Down; bd != null && bd.Y > baseBd.Y; bd = bd.Down)
			{
				// 다른 컬러가 나온다.
				if(bd.ColorTile != null)
				{
					return false;
				}
				
				// 장애물이 나온다.
				if(bd.TileType == TILETYPE.EMPTY)
				{
					return false;
				}
			}
		}
		else if(dir == "left")
		{
			for(Board bd = moveBd.Left; bd != null && bd.X > baseBd.X; bd = bd.Left)
			{
				// 다른 컬러가 나온다.
				if(bd.ColorTile != null)
				{
					return false;
				}
				
				// 장애물이 나온다.
				if(bd.TileType == TILETYPE.EMPTY)
				{
					return false;
				}
			}
		}
		else if(dir == "right")
		{
			for(Board bd = moveBd.Right; bd != null && bd.X < baseBd.X; bd = bd.Right)
			{
				// 다른 컬러가 나온다.
				if(bd.ColorTile != null)
				{
					return false;
				}
				
				// 장애물이 나온다.
				if(bd.TileType == TILETYPE.EMPTY)
				{
					return false;
				}
			}
		}
		
		
		return true;
	}
	
	
	bool IsContain(List<MatchData> _list, Board _bd)
	{
		for(int i=0; i<_list.Count; i++)
		{
			if(_list[i].IsContains(_bd))
			{
				return true;
			}
		}
		return false;
	}
}
