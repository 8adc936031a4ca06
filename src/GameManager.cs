/*
 * Runs a 9 by 11 tile-matching board in two modes: a level mode driven by LevelData, and an
 * endless mode driven by GameData.InfiniteLevel. Reset fills the boards and places both
 * containers, and StartGame slides the coloured layer into view and opens input. OnClickTile then
 * counts the colours of the four boards returned by the clicked cell's neighbour lookups and pops
 * any colour seen at least twice. Missed taps and a timer in Update add penalty tiles in endless
 * mode. After taps, releases, boosters and spawns, GameClear asks CheckClear whether the board is
 * finished, then plays the band and raises the clear, fail or reset callbacks.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Data;
using Global;
using PriveLio;
using System;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Raised with the filled ClearInfo when a level clears, or in endless mode when no free cell
	/// remains.
	/// </summary>
	public Action<ClearInfo> OnGameClear;
	public Action               OnGameFail;
	/// <summary>
	/// Called with false after an endless round clears and its score and booster points are saved.
	/// </summary>
	public Action<bool>         OnGameReset;
	/// <summary>
	/// Raised when the bomb booster coroutine ends, not when the guide finishes.
	/// </summary>
	public Action               OnHintComplete;
	/// <summary>
	/// Fires only through the PlayTime setter, which Update uses in level mode; endless mode writes
	/// the field directly.
	/// </summary>
	public Action<float> 		OnPlayTimeChange;
	public Action<int>			OnScoreChanged;


	/// <summary>
	/// Boards are stored row-major as WIDTH * y + x, so cell (3, 2) is index 21.
	/// </summary>
	public const int WIDTH = 9;
	public const int HEIGHT = 11;

	public GameObject containerD;
	public GameObject containerC;	//colored tile
	public HintInfo hintInfo;
	public Band band;
	public BoosterGauge boosterGauge;
	
	public GameObject clickEffect;
	public ParticleSystem failEffect;

	public Transform myCoin;
	public GameObject guideSquare;
	public GameObject guideFinger;
	
	/// <summary>
	/// Counters for colour keys 1 to 8. Each SetupBoard overload adds them after Reset clears the
	/// dictionary, and both FindColorTile overloads use them as scratch and set them back to zero.
	/// </summary>
	protected Dictionary<int, int> colorDict = new Dictionary<int, int>();
	
	private List<Board> boards = new List<Board>();
	private LevelData currentLevel;
	private int boosterPoint = 0;
	private int score = 0;
	private float playTime = 0;
	private GAME_STATE state;
	
	/// <summary>
	/// Last board tapped as empty; match scores, click effects and non-looping guide lines start
	/// from it.
	/// </summary>
	protected Board clickBoard;
	private ClearInfo info = new ClearInfo();
	/// <summary>
	/// True while coStartBooster runs, so OnClickTile ignores taps until it ends.
	/// </summary>
	private bool isBoosterStart = false;
	private string matchSound = string.Empty;
	private bool isShowGuide = false;
	/// <summary>
	/// Seconds since the guide was last stopped; in level mode, reaching guideTime shows the guide.
	/// </summary>
	private float touchTime = 0.0f;
	private float guideTime = 4.0f;


	void Awake() 
	{
		GameData.GM = this;

		for(int i = 0; i < HEIGHT; i ++)
		{
			for(int j = 0; j < WIDTH; j ++)
			{
				// Cells are 1.225 apart in x and 1.22 in y, so y grows with the row: (0, 0) sits
				// at (-4.9, -6.0) and (8, 10) at (4.9, 6.2).
				Vector3 pos = new Vector3(-4.9f + 1.225f * j,  i - 5.5f + 0.22f * i - 0.5f, 0);
				Board b = new Board(this, new Point(j, i), pos);
				boards.Add(b);
			}
		}
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		if(GameData.IsLevelMode() == true)
		{
			// Level mode counts play time through PlayTime, so listeners see every frame, and
			// counts idle time for the guide.
			if(IsGameStart && !IsStopTime)
			{
				PlayTime += Time.deltaTime;
				touchTime += Time.deltaTime;
			}

			if(touchTime >= guideTime && isShowGuide == false && IsGameStart) ShowGuide();
		}
		else
		{
			// In endless mode playTime is only the spawn timer, paused while the tutorial popup is
			// open.
			if(Scene.IsPopupOpen("TutorialPopup"))
				return;
			if(IsGameStart && !IsStopTime)
				playTime += Time.deltaTime;
			
			// Each time the timer passes SpawnTime, one penalty tile spawns and the timer
			// restarts.
			if(IsGameStart && playTime >= SpawnTime)
			{
				CreatePenaltyTile(1);
				playTime = 0;
			}
		}
	}

	public Board this[Point pt]
	{
		get { return this[pt.X, pt.Y]; }
	}
	
	public Board this[int x, int y] 
	{
		get 
		{ 
			// Coordinates outside the grid give null, so neighbour and guide code can probe past
			// the edges.
			if(x >= 0 && x < WIDTH && y >= 0 && y < HEIGHT)
			{
				int CurIdx = WIDTH * y + x;
				return boards[CurIdx];
			}
			else
			{
				return null;
			}
		}
	}

	public int ColorCount {
		get;
		set;
	}
	
	public int BoosterPoint
	{
		get { return boosterPoint; }
		set 
		{
			// Assigning the current value does nothing, so resetting 0 to 0 plays no sound and
			// leaves the gauge alone.
			if(boosterPoint == value)
				return;

			if(boosterPoint < value)
			{
				BMSoundHelper.Play("7_chargeBooster");
			}

			boosterPoint = value;

			// The gauge gets 6.8 per point, so 10 points give 68.
			boosterGauge.UpdateBooster(boosterPoint * 6.8f);
			// Each change that lands at 10 or more adds one booster, even if the value was already
			// 10 or more.
			if(boosterPoint >= 10)
			{
				BoosterCount ++;
				boosterGauge.ShowCoinAnimation();
			}
		}
	}

	public Vector3 BoosterPos
	{
		get { return boosterGauge.transform.position; }
		set { boosterGauge.transform.position = value; }
	}

	public int Score {
		get {return score;}
		set 
		{
			score = value;
			if(OnScoreChanged != null)
				OnScoreChanged(score);
		}
	}


	public float PlayTime {
		get {return playTime;}
		set 
		{
			playTime = value;
			if(OnPlayTimeChange != null)
				OnPlayTimeChange(PlayTime);
		}
	}

	public GAME_STATE State {
		get {return state;}
		set {state = value;}
	}
	
	public bool IsStopTime {
		get ; set;
	}
	
	public float SpawnTime {
		get ; set;
	}

	public int PenaltyCount {
		get ; set;
	}

	public int BoosterCount {
		get ; set;
	}

	public bool IsGameStart {
		get ; set;
	}


	public void StartGame()
	{
		// containerC starts 17 units above containerD (see PositioningContainer), and this tween
		// lowers it onto the board in 0.5 s.
		Vector3 pos = containerC.transform.localPosition;
		pos.y -= 17;
		HOTween.To(containerC.transform, 0.5f, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseOutCubic));

		IsGameStart = true;
		HOTween.Complete(IsGameStart);
	}

	public void Reset(LevelData _level)
	{
		// Tiles from the last round go back to the pool before new boards are set up.
		for (int i = 0; i < containerD.transform.childCount; i++)
			BMPool.Abandon(containerD.transform.GetChild(i).gameObject);

		for (int i = 0; i < containerC.transform.childCount; i++)
			BMPool.Abandon(containerC.transform.GetChild(i).gameObject);

		// SetupBoard adds keys 1 to 8 with Add, which throws on an existing key, so this Clear
		// must run first.
		colorDict.Clear();
		info = new ClearInfo();

		if(_level != null)
		{
			Score = 0;
			BoosterCount = 0;
			BoosterPoint = 0;
			PenaltyCount = 0;
			currentLevel = _level;

			ColorCount = _level.colorCount;

			SetupBoard (currentLevel);

			// Level index 5 shows the guide after 0.6 s of idle time instead of 4 s.
			if(_level.index == 5)
				guideTime = 0.6f;
		
			else
				guideTime = 4.0f;
		}
		else
		{
			// Spawn interval shrinks by 5.4% per endless level, e.g. level 0 gives 5 s and level
			// 10 about 2.9 s; from 30 on it stays at 1 s.
			if(GameData.InfiniteLevel < 30)
				SpawnTime = 5 * Mathf.Pow(0.946f, GameData.InfiniteLevel);
			else
				SpawnTime = 1;

			// Boosters carry over between endless levels, except at level 0.
			if(GameData.InfiniteLevel == 0)
				BoosterCount = 0;

			// Endless score and booster points resume from the saved record.
			Score = DataContainer<Root>.Data.gameData.record.infScore;
			BoosterPoint = DataContainer<Root>.Data.gameData.record.infBooster;
			ColorCount = 8;
			SetupBoard();
		}

		SetMatchSound ();

		PlayTime = 0.0f;
		touchTime = 0.0f;
		isShowGuide = false;
		// Input stays closed until StartGame; the guide timer and guide objects start hidden.
		IsGameStart = false;
		guideSquare.SetActive(false);
		guideFinger.SetActive(false);
	}

	/// <summary>
	/// Handles a tap. Taps are ignored while a popup is open, a booster runs, or the game has not
	/// started. An empty or spawning cell is checked for a match, and a coloured cell only opens a
	/// help popup in early stages.
	/// </summary>
	public virtual void OnClickTile(Point _pt)
	{
		if(Scene.IsPopupOpen())
			return;

		if(isBoosterStart)
			return;

		if(!IsGameStart)
			return;
		
		if(this[_pt].ColorTile == null || this[_pt].IsWaitSpawn)
		{
			clickBoard = this[_pt];
			StopGuide();

			// A match plays the click effect and the theme sound chosen by SetMatchSound.
			if(FindColorTile(this[_pt]))
			{
				OnClickEffect();
				BMSoundHelper.Play(matchSound);
			}
			else
			{
				BMSoundHelper.Play("5_matchFail");
				failEffect.transform.localPosition = clickBoard.LocalPosition + containerC.transform.localPosition;
				failEffect.Play();

				if(GameData.IsLevelMode() == true)
				{
					// A missed tap in the first ten levels shows the guide instead of punishing.
					if(currentLevel.index < 10)
					{
						ShowGuide();
						return;
					}
				}
				else
				{
					// The first endless miss, while FIRST_PENALTY is 0, only pauses time and shows
					// the penalty help; no tiles spawn.
					if(PlayerPrefs.GetInt("FIRST_PENALTY", 0) == 0)
					{
						IsStopTime = true;
						Scene.ShowPopup("HelpPopup", "penalty", delegate(object result) {
							IsStopTime = false;
						});

						return;
					}
						
					// Penalty size grows by 4 every 5 misses, using integer division: 0 to 4
					// misses give 0, raised to 2; 5 to 9 give 4; 40 gives 32, which is also the
					// cap above 40.
					int _num = 0;
					if(PenaltyCount > 40)
						_num = 32;
					else
						_num = PenaltyCount / 5 * 4;

					if(_num == 0)
						_num = 2;
					CreatePenaltyTile(_num);
					PenaltyCount ++;
				}
			}
		}
		else
		{
			// Tapping a coloured tile opens the touch help in early levels or endless level 0. It
			// is skipped while a popup is still closing, so the help does not reopen at once.
			if(GameData.IsLevelMode() == true)
			{				
				if(currentLevel.index < 10)
				{
					if(Scene.IsPopupClosing)
						return;

					IsStopTime = true;
					Scene.ShowPopup("HelpPopup", "touch", delegate(object result) {
						IsStopTime = false;
					});
				}
			}
			else
			{
				if(GameData.InfiniteLevel == 0)
				{
					if(Scene.IsPopupClosing)
						return;

					IsStopTime = true;
					Scene.ShowPopup("HelpPopup", "touch", delegate(object result) {
						IsStopTime = false;
					});
				}
			}
		}
	}

	public void OnClickUp(Point _pt)
	{
		if(Scene.IsPopupOpen())
			return;

		// Every release, when no popup is open, re-checks whether the round has ended.
		GameClear();
	}

	public void UseBombItem()
	{
		// The booster runs as a coroutine; the analytics event names the level one-based.
		StartCoroutine(coStartBooster());

		string _level = string.Empty;
		if(GameData.IsLevelMode() == true)
			_level = string.Format("level_{0}", currentLevel.index + 1);
		else
			_level = string.Format("level_{0}", GameData.InfiniteLevel + 1);
			
		DWATTHelper.logEvent("USE_BOMB", new object[]{_level});
	}

	public void SetBlindMode()
	{
		for (int i = 0; i < boards.Count; i++) {
			if(boards[i].ColorTile != null)
				boards[i].SetBlindMode();
		}
	}

	public void SaveRecord()
	{
		if(GameData.IsLevelMode() == true)
			return;

		info.Score = Score;
		// Coins are whole hundreds of score, e.g. 1250 gives 12.
		info.RewardCoin = Score / 100;

		Wallet.Gain("coin", info.RewardCoin);
		Wallet.Save();
		
		GameData.SetClearData(info, true);
	}

	/// <summary>
	/// Endless layout: the last column and row 0 get -2, every other cell has a 50% chance of -1,
	/// otherwise a random colour from 1 to ColorCount.
	/// </summary>
	private void SetupBoard() 
	{
		int emptyCount = 0;

		for(int i = 0; i < HEIGHT; i ++)
		{
			for(int j = 0; j < WIDTH; j ++)
			{
				int RandProb = UnityEngine.Random.Range(0, 100);
				int _rep = 0;
				Board _bd = this[j, i];
				_bd.ResetBoard();
				
				if(j == WIDTH - 1 || i == 0)
				{
					_rep = -2;
				}
				else if(RandProb < 50)
				{
					emptyCount ++;
					_rep = -1;
				}
				else
				{
					// Random.Range with ints excludes the upper bound, so ColorCount+1 lets
					// ColorCount itself be picked.
					_rep = UnityEngine.Random.Range(1, ColorCount+1);
				}

				_bd.SetupBoard(_rep);
			}
		}

		// The endless board uses the fixed extent (8, 10), giving an x offset of 0.6 and a y of
		// 0.4.
		PositioningContainer(WIDTH - 1, HEIGHT - 1);

		for(int i = 1; i < 9; i ++)
			colorDict.Add(i, 0);

		Debug.Log ("empty count : " + emptyCount);
	}

	/// <summary>
	/// Reads level.tileInfo row-major, one entry per cell, so it needs at least WIDTH * HEIGHT
	/// entries. Plain 0 cells may randomly become -1, and the playable extent is tracked for
	/// container placement.
	/// </summary>
	private void SetupBoard(LevelData _level) 
	{
		int emptyCount = 0;
		int tileNum = 0;
		// Caps random empties at the probability's share of 99 cells, e.g. 20 gives 19.8. Cells
		// with -2 count toward it, and the <= test lets the count reach 20.
		float maxEmpty = 99 * _level.emptyProbability * 0.01f;
		int config_x = 0;
		int config_y = HEIGHT;

		for(int i = 0; i < HEIGHT; i ++)
		{
			for(int j = 0; j < WIDTH; j ++)
			{
				int _tileType = _level.tileInfo[tileNum];
				int RandProb = UnityEngine.Random.Range(0, 100);
				Board _bd = this[j, i];
				_bd.ResetBoard();
				
				if(_tileType == -2)
				{
					emptyCount ++;
				}
				else
				{

					// Only cells of type 0 may become -1, each with emptyProbability percent
					// chance, while the cap allows it.
					if(_tileType == 0 && RandProb < _level.emptyProbability && emptyCount <= (int)maxEmpty)
					{
						_tileType = -1;
						emptyCount ++;
					}

					// Tracks the highest playable column and lowest playable row; -2 cells are
					// excluded.
					config_x = config_x > j ? config_x : j;
					config_y = config_y < i ? config_y : i;
				}
	
				_bd.SetupBoard(_tileType);
				tileNum ++;
			}
		}

		// For example, playable columns 0 to 6 and rows 2 to 10 give PositioningContainer(7, 9).
		PositioningContainer(config_x+1, HEIGHT - config_y);

		for(int i = 1; i < 9; i ++)
			colorDict.Add(i, 0);

		Debug.Log ("empty count : " + emptyCount + " max : " + maxEmpty);
	}

	/// <summary>
	/// Centres the board for its playable extent: containerD gets the position, and containerC sits
	/// 17 above it until StartGame lowers it.
	/// </summary>
	private void PositioningContainer(int maxX, int maxY)
	{
		// Each unused column shifts the board 0.6 right, e.g. maxX 7 gives x = 1.2.
		int num = WIDTH - maxX;
		
		Vector3 pos = new Vector3();
		pos.x = num * 0.6f;

		// y is -1.5 below nine rows, -1.0 at nine, and 0.4 above nine. Full eleven-row boards on
		// screens narrower than 0.54 aspect use 1.0.
		if(maxY < 9)
			pos.y = -1.5f;
		else
		{
			pos.y = (maxY == 9) ? -1.0f : 0.4f;
			if(Camera.main.aspect < 0.54f && maxY == HEIGHT)
				pos.y = 1.0f;
		}

		containerD.transform.localPosition = pos;

		pos.y += 17.0f;
		containerC.transform.localPosition = pos;
	}

	private void SetMatchSound()
	{
		for(int i = 0; i < DataContainer<Root>.Data.skinData.Length; i ++)
		{
			// Takes the first skin whose order matches the theme; if none matches, the previous
			// sound stays.
			if(DataContainer<Root>.Data.skinData[i].order == GameData.ThemeIndex)
			{
				matchSound = DataContainer<Root>.Data.skinData[i].sound;
				break;
			}
		}
	}

	/// <summary>
	/// Fills up to num random free cells with penalty tiles, without repeats. If no free cell
	/// remains afterwards, it asks GameClear to end the round.
	/// </summary>
	private void CreatePenaltyTile(int num)
	{
		List<Board> defaultTiles = GetDefaultTiles();

		// Asking for more tiles than there are free cells just fills them all.
		if(num > defaultTiles.Count)
			num = defaultTiles.Count;

		for(int i = 0; i < num; i++)
		{
			int _num = UnityEngine.Random.Range(0, defaultTiles.Count);
			defaultTiles[_num].SetupBoard(0, true);
			defaultTiles.RemoveAt(_num);
		}

		BMSoundHelper.Play("6_tileSpawn");

		if(defaultTiles.Count <= 0)
			GameClear();
	}

	/// <summary>
	/// Scores a tap on an empty cell: it counts the neighbours' colours and pops every colour found
	/// at least twice. When two colours pair up at once, every match pops as a double for a flat
	/// +70 score and +4 booster. Returns whether anything matched.
	/// </summary>
	virtual protected bool FindColorTile(Board bd)
	{
		bool canClear = false;
		List<Board> targets = new List<Board>();
		
		int doubleClearSet = 0;
		bool isDouble = false;

		Board upBoard = bd.GetUpBoard();
		Board downBoard = bd.GetDownBoard();
		Board leftBoard = bd.GetLeftBoard();
		Board rightBoard = bd.GetRightBoard();

		if(upBoard != null)
		{
			// ColorIndex must be a key from 1 to 8, or the dictionary lookup throws.
			colorDict[upBoard.ColorIndex] ++;
			targets.Add(upBoard);
		}
		
		if(downBoard != null)
		{
			colorDict[downBoard.ColorIndex] ++;
			targets.Add(downBoard);
		}
		
		if(leftBoard != null)
		{
			colorDict[leftBoard.ColorIndex] ++;
			targets.Add(leftBoard);
		}
		
		if(rightBoard != null)
		{
			colorDict[rightBoard.ColorIndex] ++;
			targets.Add(rightBoard);
		}
		
		for(int i = 1; i < colorDict.Count+1; i ++)
		{
			if(colorDict[i] > 1)
			{
				// A second colour with two or more hits marks the tap as a double, e.g. red, red,
				// blue, blue.
				if(doubleClearSet > 0)
					isDouble = true;

				canClear = true;
				doubleClearSet ++;
			}
		}

		for(int i = 1; i < colorDict.Count+1; i ++)
		{
			if(colorDict[i] > 1)
			{
				GetMatchedTile(i, targets, isDouble);
			}
				
			// Counters return to zero here, so the next tap starts clean.
			colorDict[i] = 0;
		}

		if(isDouble)
		{
			BoosterPoint += 4;
			Score += 70;
			IncreaseScore(70, clickBoard.LocalPosition);
		}

		if(!canClear)
		{
			Debug.Log("There's no match");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Same neighbour count as above, but it only returns the neighbours that would pop, for the
	/// guide; nothing is scored or popped.
	/// </summary>
	private List<Board> FindColorTile(Board bd, bool isForGuide)
	{
		List<Board> targets = new List<Board>();
		List<Board> clear = new List<Board>();
		
		Board upBoard = bd.GetUpBoard();
		Board downBoard = bd.GetDownBoard();
		Board leftBoard = bd.GetLeftBoard();
		Board rightBoard = bd.GetRightBoard();

		if(upBoard != null)
		{
			colorDict[upBoard.ColorIndex] ++;
			targets.Add(upBoard);
		}
		
		if(downBoard != null)
		{
			colorDict[downBoard.ColorIndex] ++;
			targets.Add(downBoard);
		}
		
		if(leftBoard != null)
		{
			colorDict[leftBoard.ColorIndex] ++;
			targets.Add(leftBoard);
		}
		
		if(rightBoard != null)
		{
			colorDict[rightBoard.ColorIndex] ++;
			targets.Add(rightBoard);
		}
		
		for(int i = 1; i < colorDict.Count+1; i ++)
		{
			if(colorDict[i] > 1)
			{
				// clear refers to the same list as targets, so the removals for single colours
				// below also shrink the returned list.
				clear = targets;
			}
			else
			{
				for(int j = 0; j < targets.Count; j++)
				{
					if(targets[j].ColorIndex == i)
					{
						targets.Remove(targets[j]);
					}
				}
			}
			
			colorDict[i] = 0;
		}

		return clear;

	}

	/// <summary>
	/// Highlights the first hint cell from hintInfo with a square and a finger, and shakes and
	/// lines up the tiles that would match there.
	/// </summary>
	private void ShowGuide()
	{
		if(Scene.IsPopupOpen("TutorialPopup"))
			return;
		if(isShowGuide == true)
			return;

		// The flag is set before the no-hint return, so Update does not retry every frame until
		// StopGuide clears it.
		isShowGuide = true;
		List<Board> colorBds = GetColorTiles();
		List<Board> matchLists = hintInfo.GetHintPoints(colorBds);

		if(matchLists.Count <= 0)
			return;
		
		List<Board> _colorBd = FindColorTile(matchLists[0], true);

		for (int i = 0; i < _colorBd.Count; i++) {
			_colorBd[i].ShakeTile();
			StartCoroutine(TurnOnGuideLine(_colorBd[i], true, matchLists[0]));
		}

		guideSquare.SetActive(true);
		guideSquare.transform.localPosition = matchLists[0].LocalPosition + containerD.transform.localPosition;
		guideFinger.SetActive(true);
		Vector3 fingerPos = matchLists[0].LocalPosition + containerD.transform.localPosition;
		// The finger is pulled forward to z -1 so it draws above the square.
		fingerPos.z = -1.0f;
		guideFinger.transform.localPosition = fingerPos;
	}

	/// <summary>
	/// Any tap on an empty cell restarts the idle timer and removes every guide effect, including
	/// the tile shake tweens.
	/// </summary>
	private void StopGuide()
	{
		touchTime = 0.0f;
		isShowGuide = false;
		guideSquare.SetActive(false);
		guideFinger.SetActive(false);
		HOTween.Kill("shake");

		for (int i = 0; i < boards.Count; i++) {
			boards[i].StopGuide();
		}
	}

	/// <summary>
	/// Bomb booster: in two rounds, it picks a colour with at least two tiles and pops two of them
	/// for 25 points each, then cleans up and checks for clear.
	/// </summary>
	private IEnumerator coStartBooster()
	{
		isBoosterStart = true;
		yield return new WaitForSeconds(0.6f);
		List<GameObject> effectList = new List<GameObject>();
		BMSoundHelper.Play("8_useBooster");

		for(int i = 0; i < 2; i++)
		{
			List<Board> colors = GetColorTiles();
			List<Board> sameColor = new List<Board>();

			if(colors.Count <= 0)
				yield return null;

			// Draws random tiles; a colour with only one tile drops that tile and retries. For
			// example, with red, red, blue, drawing blue removes it, and drawing red yields the
			// pair.
			do
			{
				if(colors.Count <= 0)
					break;

				sameColor.Clear();
				int _idx = UnityEngine.Random.Range(0, colors.Count);
				
				int _id = colors[_idx].ColorIndex;
				
				for(int j = 0; j < colors.Count; j++)
				{
					if(colors[j].ColorIndex == _id)
						sameColor.Add(colors[j]);
				}		


				if(sameColor.Count < 2)
					colors.RemoveAt(_idx);

			} while(sameColor.Count < 2);
			
			// Stops early once no colour has two tiles left.
			if(sameColor.Count < 2)
				break;

			for(int j = 0; j < 2; j++)
			{
				if(sameColor.Count <= 0)
					break;

				int idx = UnityEngine.Random.Range(0, sameColor.Count);
				Board bd = sameColor[idx];
				GameObject eff = BMPool.GetItem("BoosterHit");
				effectList.Add(eff);
				eff.transform.parent = transform;
				eff.transform.localPosition = bd.LocalPosition + containerC.transform.localPosition;
				bd.PopColorTile();

				IncreaseScore(25, bd.LocalPosition);
				sameColor.RemoveAt(idx);
				Score += 25;
			}

			// The pause separates the two rounds so each burst shows.
			yield return new WaitForSeconds(0.5f);
		}

		foreach(GameObject _obj in effectList)
		{
			BMPool.Abandon(_obj);
		}
		
		if(OnHintComplete != null)
			OnHintComplete();

		// Clicks open again before the one-second wait, and then the clear check runs.
		isBoosterStart = false;
		yield return new WaitForSeconds(1.0f);

		GameClear();
	}

	/// <summary>
	/// Pops the given colour's matched neighbours. A single colour scores by count: 2 gives 10, 3
	/// gives 40 and +3 booster, 4 gives 100 and +5. A double pops without scoring here, since the
	/// caller adds 70.
	/// </summary>
	private List<Board> GetMatchedTile(int colorIndex, List<Board> targets, bool _double = false)
	{
		List<Board> matchTile = new List<Board>();
		int score = 0;

		for(int i = 0; i < targets.Count; i++)
		{
			if(targets[i].ColorIndex == colorIndex)
			{
				StartCoroutine(TurnOnGuideLine(targets[i], false));
				matchTile.Add(targets[i]);
			}
		}
		if(_double)
		{
			for(int i = 0; i < matchTile.Count; i ++)
				matchTile[i].PopAndUpColorTile();
		}
		else
		{
			if(matchTile.Count == 2)
			{
				for(int i = 0; i < matchTile.Count; i ++)
					matchTile[i].PopColorTile();
				
				score = 10;
			}
			else if(matchTile.Count == 3)
			{
				for(int i = 0; i < matchTile.Count; i ++)
					matchTile[i].PopAndUpColorTile();
				score = 40;
				BoosterPoint += 3;
			}
			else if(matchTile.Count == 4)
			{
				for(int i = 0; i < matchTile.Count; i ++)
					matchTile[i].PopAndUpColorTile();
				score = 100;
				BoosterPoint += 5;
			}
			
			Score += score;
			IncreaseScore(score, clickBoard.LocalPosition);
		}

		return matchTile;
	}

	/// <summary>
	/// Lights the cells strictly between center and bd, one every 0.02 s, then squares bd. A shared
	/// X walks the column; otherwise it walks center's row. Non-looping calls always start from
	/// clickBoard.
	/// </summary>
	private IEnumerator TurnOnGuideLine(Board bd, bool isLoop, Board center = null)
	{		
		if(isLoop == false)
		{
			center = clickBoard;
		}
		
		if(center.X == bd.X)
		{
			if(center.Y > bd.Y)
			{
				for(int i = center.Y - 1; i > bd.Y; i --)
				{
					if(isLoop == true)
						this[center.X, i].TurnOnGuideLoop();
					else
						this[center.X, i].TurnOnGuide();
					
					yield return new WaitForSeconds(0.02f);
				}
			}
			else
			{
				for(int i = center.Y + 1; i < bd.Y; i ++)
				{
					if(isLoop == true)
						this[center.X, i].TurnOnGuideLoop();
					else
						this[center.X, i].TurnOnGuide();
					
					yield return new WaitForSeconds(0.02f);
				}
			}
		}
		else
		{
			if(center.X > bd.X)
			{
				for(int i = center.X - 1; i > bd.X; i--)
				{
					if(isLoop == true)
						this[i, center.Y].TurnOnGuideLoop();
					else
						this[i, center.Y].TurnOnGuide();
					
					yield return new WaitForSeconds(0.02f);
				}
			}
			else
			{
				for(int i = center.X + 1; i < bd.X; i ++)
				{
					if(isLoop == true)
						this[i, center.Y].TurnOnGuideLoop();
					else
						this[i, center.Y].TurnOnGuide();
					
					yield return new WaitForSeconds(0.02f);
				}
			}
		}

		bd.TurnOnSquare();
	}

	/// <summary>
	/// Shows a pooled score popup under containerC at z -4, in front of the tiles.
	/// </summary>
	private void IncreaseScore(int _score, Vector3 _target)
	{
		BlockPoint point = BMPool.GetItem<BlockPoint>("Point", containerC.transform);
		Vector3 pos = _target;
		pos.z = -4;

		point.transform.localPosition = pos;
		point.ShowPoint(_score);
	}
	
	private List<Board> GetColorTiles()
	{
		List<Board> colorBds = new List<Board>();

		for(int i = 0; i < boards.Count; i ++)
		{
			if(boards[i].ColorTile != null)
				colorBds.Add(boards[i]);
		}

		return colorBds;
	}

	/// <summary>
	/// Free cells: no coloured tile and not of EMPTY type. Penalty spawns and the clear checks use
	/// these.
	/// </summary>
	private List<Board> GetDefaultTiles()
	{
		List<Board> emptyBds = new List<Board>();
		
		for(int i = 0; i < boards.Count; i ++)
		{
			if(boards[i].ColorTile == null && boards[i].TileType != TILETYPE.EMPTY)
				emptyBds.Add(boards[i]);
		}
		
		return emptyBds;
	}

	/// <summary>
	/// Pops the leftover colours after the complete band, then reports the level clear, or in
	/// endless mode plays the speed band, saves and resets.
	/// </summary>
	private IEnumerator coFallRemainColors(List<Board> _bd)
	{
		yield return new WaitForSeconds(0.8f);

		for (int i = 0; i < _bd.Count; i++) {
			_bd[i].PopColorTile();
		}

		yield return new WaitForSeconds(0.5f);

		if(GameData.IsLevelMode() == true)
		{
			info.ClearTime = (int)PlayTime;
			info.Score = Score;
			
			if(OnGameClear != null)
				OnGameClear(info);
		}
		else
		{
			band.gameObject.SetActive(true);
			band.Do("speed", delegate {
				band.gameObject.SetActive(false);
				GameData.SaveInfClearInfo(Score, BoosterPoint);
				if(OnGameReset != null)
					OnGameReset(false);
			});
		}
	}

	private void GameClear () 
	{
		if(Scene.IsPopupOpen("TutorialPopup"))
			return;
		// Checked before CheckClear, so a game that has ended raises no fail or clear again.
		if(!IsGameStart)
			return;

		// CheckClear raises its own fail or endless-end callbacks when no free cell is left, and
		// returns false then.
		if(!CheckClear ()) {
			return;
		}

		IsGameStart = false;
		state = GAME_STATE.CLEAR;
		List<Board> colorBds = GetColorTiles();
		string _str = string.Empty;
		
		// No coloured tiles left counts as perfect and, in level mode, is saved on the level record.
		if(colorBds.Count <= 0) 
		{
			_str = "perfect";
			info.isPerfect = true;
			// The endless mode has no level record to mark.
			if(GameData.IsLevelMode() == true)
			{
				currentLevel.record.IsPerfect = true;
				currentLevel.SaveContext();
			}
		} 
		else 
		{
			_str = "complete";
		}
		
		band.gameObject.SetActive(true);
		// The captured colorBds is the count from before the band, so the choice between perfect
		// and fall-out matches the band shown.
		band.Do (_str, delegate {
			band.gameObject.SetActive(false);

			if(colorBds.Count <= 0)
			{
				if(GameData.IsLevelMode() == true)
				{
					info.ClearTime = (int)PlayTime;
					info.Score = Score;
					
					if(OnGameClear != null)
						OnGameClear(info);
				}
				else
				{
					band.gameObject.SetActive(true);
					band.Do("speed", delegate {
						band.gameObject.SetActive(false);
						GameData.SaveInfClearInfo(Score, BoosterPoint);
						if(OnGameReset != null)
							OnGameReset(false);
					});
				}
			}
			else
			{
				StartCoroutine(coFallRemainColors(colorBds));
			}
		});
	}

	/// <summary>
	/// Returns true when the board may clear. In level mode the hint check must pass, the score
	/// must reach timeToGet[0], and coloured tiles must not outnumber free cells. When no free cell
	/// remains, it ends the round itself and returns false.
	/// </summary>
	private bool CheckClear () 
	{
		List<Board> colorBds = GetColorTiles();
		List<Board> _emptyTile = GetDefaultTiles();
		
		if(_emptyTile.Count <= 0) 
		{
			if(GameData.IsLevelMode() == true)
			{
				if(OnGameFail != null)
					OnGameFail();
			}
			else
			{
				info.Score = Score;
				info.RewardCoin = Score / 100;
				state = GAME_STATE.CLEAR;
				band.gameObject.SetActive(true);
				// Endless mode ends here as a clear with coins, not a fail; IsGameStart drops only
				// after the band.
				band.Do("complete", delegate {
					
					band.gameObject.SetActive(false);
					IsGameStart = false;
					if(OnGameClear != null)
						OnGameClear(info);
				});
			}
			
			return false;
		} 

		// An empty board clears without asking hintInfo.
		if(colorBds.Count <= 0) 
		{
			return true;
		}

		bool isClear = hintInfo.IsClear(colorBds);
		
		if(GameData.IsLevelMode() == true)
		{
			// A board that clears with too low a score is a level failure.
			if(isClear && Score < currentLevel.timeToGet[0])
			{
				if(OnGameFail != null)
					OnGameFail();

				return false;
			}

			if(isClear && colorBds.Count <= _emptyTile.Count)
				return true;
			else
				return false;
		}
		else
		{
			// Endless needs coloured tiles at or below a quarter of free cells, e.g. 40 free cells
			// allow 10.
			if(isClear && colorBds.Count <= _emptyTile.Count*0.25f)
				return true;
			else
				return false;
		}
	}

	/// <summary>
	/// Plays the fail animation row by row from row HEIGHT-1 down to 0, 0.05 s apart, then shows
	/// the complete band and closes input.
	/// </summary>
	private IEnumerator AnimationFail()
	{
		for(int j = HEIGHT-1; j >= 0; j--)
		{
			for(int i = 0; i < WIDTH; i++)
			{
				int boardIndex = WIDTH * j + i;
				
				if(boards[boardIndex].ColorTile != null)
				{
					boards[boardIndex].AnimationFail();
				}
			}
			
			yield return new WaitForSeconds(0.05f);
		}

		yield return new WaitForSeconds(0.5f);

		band.gameObject.SetActive(true);
		band.Do("complete", delegate {

			IsGameStart = false;
			band.gameObject.SetActive(false);
		});

		yield return new WaitForSeconds(1f);
	}
	
	/// <summary>
	/// Flies a pooled effect from the booster gauge to _target at z -10 in 0.5 s, then returns it
	/// to the pool and calls onCallback with bd.
	/// </summary>
	private void DoBoosterEffect(Vector3 _target, Board bd, System.Action<Board> onCallback = null)
	{			
		GameObject eff = BMPool.GetItem("boosterEff");
		eff.transform.parent = transform;

		if(Scene.IsPopupOpen("TutorialPopup"))
			eff.transform.localPosition = boosterGauge.transform.localPosition;
		else
			eff.transform.localPosition = boosterGauge.transform.position;

		Vector3 pos = _target;
		pos.z = -10;

		HOTween.To(eff.transform, 0.5f, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseOutSine).OnComplete(delegate {
			BMPool.Abandon(eff);
			if(onCallback != null)
				onCallback(bd);
		}));
	}

	virtual protected void OnClickEffect()
	{
		// The effect plays on the clicked cell, offset by the coloured container.
		clickEffect.transform.localPosition = clickBoard.LocalPosition + containerC.transform.localPosition;
		ParticleSystem ptc = clickEffect.GetComponent<ParticleSystem>();
		ptc.Play();
	}
	
	public int GetRandomColor()
	{
		int _result = 0;
		
		// Each colour gets a 100-wide band; _rand is at most colorCount*100 - 1, and 0 to 99 maps
		// to colour 1.
		int _percent = currentLevel.colorCount * 100;
		// For example, with colorCount 4, _rand lies in 0 to 399 and 250 falls in the third band,
		// giving colour 3; the result is 0 only if colorCount is 0 or less.
		int _rand = UnityEngine.Random.Range(0, _percent);
		int _per = 0;

		for(int i = 1; i < currentLevel.colorCount+1; i++)
		{
			_per += 100;
			if(_rand < _per)
			{
				_result = i;
				break;
			}
		}

		return _result;
	}
}
