/*
 * Pairs a colour index, -1 until set, with a list of boards that it can test for membership.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchData {
	public int colorIndex;
	public List<Board> hintList;
	
	public MatchData()
	{
		colorIndex = -1;
		hintList = new List<Board>();
	}

	public MatchData(List<Board> _list)
	{
		colorIndex = -1;
		hintList = _list;
	}

	public bool IsContains(Board _bd)
	{
		return hintList.Contains(_bd);
	}
}
