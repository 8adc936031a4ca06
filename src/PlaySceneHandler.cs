/*
 * Drives the play scene's UI around the game manager. On entering, it picks level or endless mode,
 * hooks the manager's events, lays out the HUD, resets the manager and opens a tutorial or ribbon
 * popup whose close starts play. In level mode, play-time events lower a grade from 3 toward 1 as
 * the level's time thresholds pass, while a star mask tween with the id "mask" slides over the
 * second threshold's length. Opening pause, help or item popups stops time and pauses that tween.
 * Clear and fail popups report back through ClearCallback, which leaves the scene, loads the next
 * level or retries.
 */
using System;
using PriveLio;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using UnityEngine;

public class PlaySceneHandler : MonoBehaviour, IGameScene
{
	#region public fields

	[SerializeField]
	private Camera                   cam;

    [SerializeField]
    GameObject                      curtain;

    public GameManager              gameManager;
	public tk2dTextMesh             playTime;
	public tk2dTextMesh             score;
    public tk2dTextMesh             speed;
    public tk2dTextMesh             bestRecord;
	public tk2dSprite               sprTimer;

    public GameObject[]             stars;

    public GameObject               btnStop;
    public GameObject               btnHint;
    public GameObject               starMask;

    public GameObject               boosterQuestion;
    public GameObject               timeQuestion;
    public GameObject               bombQuestion;

    public tk2dTextMesh             stopCost;
    public tk2dTextMesh             hintCost;

    public MyCoin                   myCoin;

	#endregion

    #region private fields
    /// <summary>
    /// Null in endless mode; in level mode it is the level taken from GameData, read for star times
    /// and the tutorial check.
    /// </summary>
    LevelData                       currentLevel;

    Vector3                         orgMask = new Vector3();
    /// <summary>
    /// Star time thresholds in seconds, copied from the level's timeToGet in Init: index 0 lowers
    /// the grade to 2, and index 1 lowers it to 1 and sets the mask tween length.
    /// </summary>
    int[]                           objTime = new int[2];
    /// <summary>
    /// Which thresholds have been handled; OnPlayTimeChange and UpdateStar both set entries so each
    /// is acted on once, and Init clears them.
    /// </summary>
    bool[]                          isTimePassed = new bool[3];

    /// <summary>
    /// Guards OnGameClear so a second clear event in the same round is ignored until Init clears
    /// it.
    /// </summary>
    bool                            isClear;

    /// <summary>
    /// Current star grade, 3 at the start of a level round and lowered by OnPlayTimeChange; it is
    /// copied into the ClearInfo on clear.
    /// </summary>
    int                             grade;
	#endregion

    #region public methods

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        if(GameData.IsLevelMode())
            currentLevel = GameData.CurrentLevel;
        else
        {
            // Endless mode has no level data, and its penalty count starts from zero on entry.
            currentLevel = null;

            gameManager.PenaltyCount = 0;
        }

        if(BMSoundHelper.EnableBGM)
        {
            if(!BMSoundHelper.IsPlaying("1_bgm") )
                BMSoundHelper.PlayBGM("1_bgm", 0, true, true );
        }

        // These handlers are removed in OnLeaveScene; entering again without leaving would add
        // them twice, and each event would then run its handler twice.
        gameManager.OnGameClear         += OnGameClear;
        gameManager.OnGameFail          += OnGameFail;
        gameManager.OnGameReset         += ResetGame;
		gameManager.OnPlayTimeChange    += OnPlayTimeChange;
		gameManager.OnScoreChanged      += OnScoreChanged;
        gameManager.OnHintComplete      += OnHintComplete;

        // Init must run after currentLevel is set, since level mode reads its timeToGet, and
        // before Reset so the HUD matches the new round.
        Init();

        SetGameData();

        gameManager.Reset(currentLevel);

        UpdateQuestionMark();

        ShowTutorial();
    }

    /// <summary>
    /// Removes the handlers OnEnterScene added and stops the stop-item sound if it is still
    /// playing.
    /// </summary>
    public void OnLeaveScene()
    {
        gameManager.OnGameClear     -= OnGameClear;
        gameManager.OnGameFail      -= OnGameFail;
        gameManager.OnGameReset     -= ResetGame;
        gameManager.OnPlayTimeChange-= OnPlayTimeChange;
        gameManager.OnScoreChanged  -= OnScoreChanged;
        gameManager.OnHintComplete  -= OnHintComplete;

        if(BMSoundHelper.IsPlaying("9_useStop"))
            BMSoundHelper.Stop("9_useStop");
    }

    /// <summary>
    /// Publishes this scene's manager through GameData.GM so other code can reach it statically.
    /// </summary>
    public void SetGameData()
    {
        GameData.GM = gameManager;
    }

    #endregion

    #region private methods

    /// <summary>
    /// Chooses the opening popup: the rule tutorial until it is cleared, then the bonus tutorial on
    /// level index 9 in level mode, otherwise only the ribbon popup. Every branch ends in a ribbon
    /// popup whose close calls StartGame.
    /// </summary>
    private void ShowTutorial()
    {
        if(!DataContainer<Root>.Data.gameData.record.isClearTutorialRule)
        {     
            Scene.ShowPopup("TutorialPopup","rule", (result)=>{
                GameData.GM = gameManager;
                myCoin.UpdateMyCoin();
                Scene.QueuePopup("RibbonPopup", null, (rul)=>{
                    StartGame();
                });
            });
            
            
        }
        else if(!DataContainer<Root>.Data.gameData.record.isClearTutorialBonus && GameData.IsLevelMode() && currentLevel.index == 9)
        {
            Scene.ShowPopup("TutorialPopup", "bonus", (result)=>
            {
                myCoin.UpdateMyCoin();
                Scene.QueuePopup("RibbonPopup", null, (rul)=>{
                    StartGame();
                });
            });
          
        }
        else
        {
            Scene.ShowPopup("RibbonPopup", null, (result)=>{
                StartGame();
            });
        }
    }

    /// <summary>
    /// Restarts the round after a next level, a retry or a reset from the manager. In endless mode,
    /// a reset that is not a retry reports the stage as ended successfully with grade -1 before the
    /// new round begins.
    /// </summary>
    private void ResetGame(bool isReStart=false)
	{
        if(!GameData.IsLevelMode())
        {
            currentLevel = null;

            if(!isReStart)
                DWATTHelper.endStageEvent(true, -1);
        }

		Init();

        gameManager.Reset(currentLevel);

        ShowTutorial();
	}

    /// <summary>
    /// Lays out the HUD for the mode and restores per-round state. Level mode shows the timer and
    /// stars, copies thresholds, and resets the grade to 3 and the item use counts. Endless mode
    /// hides the stars and shows speed and best score. Both paths then place the star mask at its
    /// start, clear isClear, kill any leftover mask tween and reset the item buttons.
    /// </summary>
    private void Init()
    {
        if(GameData.IsLevelMode())
        {
            playTime.gameObject.SetActive(true);
            speed.gameObject.SetActive(false);
            bestRecord.gameObject.SetActive(false);
            for (int i = 0; i < this.stars.Length; i++)
            {
                stars[i].SetActive(true);
                // The last star is shown but copies no threshold into objTime.
                if(i == this.stars.Length-1)
                    continue;

                this.objTime[i] = currentLevel.timeToGet[i];
            }

            orgMask = new Vector3(8.3f, -1.7f, 3.28f);

            isTimePassed[0] = false;
            isTimePassed[1] = false;
            isTimePassed[2] = false;

            grade = 3;

            GameData.HintUseCount = 0;
            GameData.StopUseCount = 0;
        }
        else
        {
            for (int i = 0; i < this.stars.Length; i++)
            {
                this.stars[i].SetActive(false);    
            }

            orgMask = new Vector3(15f, -1.74f, 3.28f);
            playTime.gameObject.SetActive(false);
            speed.gameObject.SetActive(true);
            bestRecord.gameObject.SetActive(true);

            bestRecord.text = String.Format("{0}", DataContainer<Root>.Data.gameData.record.infBestScore);

            // InfiniteLevel is shown one-based: 0 shows "Speed 1", 29 shows "Speed 30", and 30 or
            // more shows "Speed Max".
            if(GameData.InfiniteLevel < 30)
                speed.text = String.Format("Speed {0}", GameData.InfiniteLevel+1);
            else
                speed.text = String.Format("Speed {0}", "Max");
        }

        starMask.transform.localPosition = orgMask;

        isClear = false;

        myCoin.UpdateMyCoin();

        // Removes a mask tween left from the previous round, so StartStarProcess creates a fresh
        // one.
        HOTween.Kill("mask");

        InitItem();
    }

    /// <summary>
    /// Starts play and, in level mode, the star mask tween. It then reports the stage start under a
    /// one-based name, such as Level_1 for level index 0 or Speed_3 for endless level 2.
    /// </summary>
    private void StartGame()
    {
        gameManager.StartGame();
        gameManager.IsStopTime  = false;
        gameManager.State       = GAME_STATE.PLAY;

        if(GameData.IsLevelMode())
        {
            StartStarProcess();
        }

        string stageName = string.Empty;
        if(GameData.IsLevelMode())
        {
            stageName = String.Format("Level_{0}", currentLevel.index+1);
        }
        else
        {
            stageName = String.Format("Speed_{0}", GameData.InfiniteLevel+1);
        }
        DWATTHelper.startStageEvent( stageName );
    }

    void OnScoreChanged(int _score)
    {
        score.text = String.Format("{0}", _score);

        // The best-score label follows the live score only while it beats the stored record; the
        // record itself is not changed here.
        if (_score > DataContainer<Root>.Data.gameData.record.infBestScore)
        {
            bestRecord.text = String.Format("{0}", _score);
        }
    }

    /// <summary>
    /// Builds one sequence that reveals each of the first index stars not yet marked passed. For
    /// each star, a callback shows the star and shadow, hides its text and plays its particles, and
    /// a scale-from-zero tween is inserted at time 0. Setting isTimePassed stops a later call from
    /// animating the same star again.
    /// </summary>
    void UpdateStar( int index )
    {
        Sequence seq = new Sequence();

        for(int i=0; i<index; i++)
        {
            if(isTimePassed[i])
                continue;
            
            GameObject star     = stars[i].transform.Find("star").gameObject;
            GameObject text     = stars[i].transform.Find("text").gameObject;
            GameObject shadow   = stars[i].transform.Find("shadow").gameObject;
            ParticleSystem particle = stars[i].transform.Find("particle").GetComponent<ParticleSystem>();

            seq.AppendCallback (()=>
                {
                    star.SetActive(true);
                    shadow.SetActive(true);
                    text.SetActive(false);
                    particle.Play();
                });
            seq.Insert (0,
                HOTween.From(   star.transform, .2f, new TweenParms().Prop("localScale", new Vector3(0,0,0)).Ease(EaseType.EaseOutBack))
            );

            isTimePassed[i] = true;
        }

        seq.Play();
    }

    void OnPlayTimeChange(float _playtime)
    {
        // Formats as minutes:seconds; for example, 125.7 gives 02:05.
        playTime.text = String.Format("{0:D2}:{1:D2}", (int)(_playtime)/60, (int)(_playtime)%60);

        // Because of the else-if, the grade drops at most one step per call: with thresholds 60
        // and 120, it becomes 2 at 60 seconds and 1 at 120.
        if(!isTimePassed[0] && _playtime >= objTime[0])
        {
            isTimePassed[0] = true;
            grade = 2;
        }
        else if(!isTimePassed[1] && _playtime >= objTime[1])
        {
            isTimePassed[1] = true;
            grade = 1;
        }
    }

    /// <summary>
    /// Slides the star mask 2.15 units left, linearly, over objTime[1] seconds under the id "mask",
    /// so pause, play and kill calls elsewhere find it. From the level-mode start x of 8.3 it ends
    /// at 6.15. It does nothing if the manager reports that the game has not started.
    /// </summary>
    void StartStarProcess()
    {
        Debug.Log("time   :  " + objTime[1]);
        if(!gameManager.IsGameStart)
            return;

        Vector3 targetPos = orgMask;
        targetPos.x -= 2.15f;
        HOTween.To(starMask.transform, objTime[1], 
            new TweenParms()
                .Prop("localPosition", targetPos)
                .Ease(EaseType.Linear)
                .Id("mask"));
    }

    /// <summary>
    /// Each help question mark stays visible until its PlayerPrefs flag is set above 0 by the
    /// matching help popup.
    /// </summary>
    void UpdateQuestionMark()
    {
        if( PlayerPrefs.GetInt("WATCHED_BOOSTERHELP", 0) > 0 )
            boosterQuestion.SetActive(false);
        else
            boosterQuestion.SetActive(true);

        if( PlayerPrefs.GetInt("WATCHED_TIMEHELP", 0) > 0 )
            timeQuestion.SetActive(false);
        else
            timeQuestion.SetActive(true);

        if( PlayerPrefs.GetInt("WATCHED_BOMBHELP", 0) > 0 )
            bombQuestion.SetActive(false);
        else
            bombQuestion.SetActive(true);
    }

	/// <summary>
	/// Handles the results of the clear and fail popups; param must be a CLEAR_RESULT.
	/// </summary>
	private void ClearCallback(object param)
	{
        Debugger.Assert(param != null, "PlaySceneHandler.ClearCallback :: param is null.");

        switch( (CLEAR_RESULT)param )
		{
		case CLEAR_RESULT.LEVELSCENE :
			{
				Scene.ChangeTo( "LevelScene", null );
			}
			break;
		case CLEAR_RESULT.MAINSCENE :
			{
                Scene.ChangeTo( "MainScene", null );
			}
			break;
		case CLEAR_RESULT.NEXTLEVEL :
			{
				// At the last entry of levelData the index stays the same, so that level reloads;
				// otherwise it advances by one, and GameData learns the new level before ResetGame
				// reads it.
				int nextLevel = currentLevel.index;
                
				if(nextLevel < DataContainer<Root>.Data.levelData.Length-1)
					nextLevel++;

                currentLevel = DataContainer<Root>.Data.levelData[nextLevel];
                GameData.SetCurrentLevel(currentLevel);

                ResetGame();
			}
			break;
        case CLEAR_RESULT.RETRY :
            {
                // In endless mode, a retry returns GameData to the endless starting state and
                // clears penalties. It then resets as a restart, so no end event is sent.
                if(!GameData.IsLevelMode())
                {
                    // 무한 모드 초기 상태로
                    GameData.ResetInfiniteMode();
                    gameManager.PenaltyCount = 0;
                }

                ResetGame(true);
            }
            break;

		}

        // Every result refreshes the coin display and removes the mask tween.
        myCoin.UpdateMyCoin();

        HOTween.Kill("mask");
	}

	/// <summary>
	/// Re-enables the hint button through OnHintComplete and hides the timer sprite at zero alpha
	/// and unit scale. Item costs are shown as 100 × 2^uses, so 0 uses cost 100, 1 costs 200 and 2
	/// cost 400.
	/// </summary>
	private void InitItem()
	{
        OnHintComplete();

		sprTimer.gameObject.SetActive(false);
		sprTimer.color = new Color(1, 1, 1, 0);
		sprTimer.gameObject.transform.localScale = Vector3.one;

        stopCost.text = String.Format("{0}", (int)(100 * Mathf.Pow(2, GameData.StopUseCount )));
        hintCost.text = String.Format("{0}", (int)(100 * Mathf.Pow(2, GameData.HintUseCount )));

        btnStop.GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,1f);
        btnStop.GetComponent<BoxCollider>().enabled = true;
	}

    /// <summary>
    /// Runs when the manager reports a finished hint, and also from InitItem. It resumes time and
    /// the mask tween, re-enables the hint button and shows the hint price for the current use
    /// count.
    /// </summary>
    void OnHintComplete()
    {
        gameManager.IsStopTime = false;
        HOTween.Play("mask");
        btnHint.GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,1f);
        btnHint.GetComponent<BoxCollider>().enabled = true;
        hintCost.text = String.Format("{0}", (int)(100 * Mathf.Pow(2, GameData.HintUseCount )));
    }

    /// <summary>
    /// Freezes time, removes the mask tween, reports a failed stage and sends the fail popup's
    /// result to ClearCallback.
    /// </summary>
    private void OnGameFail()
    {
        gameManager.IsStopTime = true;
        HOTween.Kill("mask");

        DWATTHelper.endStageEvent(false, -1);

        Scene.ShowPopup("FailPopup", null, ClearCallback);
    }

    // 게임 clear
    private void OnGameClear(ClearInfo info)
    {
        if(isClear)
            return;
        isClear = true;
        info.Grade = grade;

        HOTween.Kill("mask");

        GameData.SetClearData(info, false);

        DWATTHelper.endStageEvent(true, grade);

        Scene.ShowPopup( "ClearPopup", info, ClearCallback );
        if(GameData.IsLevelMode() && currentLevel.index == 14 && !DataContainer<Root>.Data.gameData.record.isPurchasedInfiniteMode)
            Scene.ShowPopup( "EndlessModePopup", null, OnCallbackEndless );
    }

    /// <summary>
    /// A true answer allows endless mode to be shown and closes the clear popup with MAINSCENE as
    /// its result.
    /// </summary>
    private void OnCallbackEndless( object param )
    {
        Debugger.Assert(param != null, "PlaySceneHandler.OnCallbackEndless :: param is null.");

        bool isShowEndless = (bool)param;
        if(isShowEndless)
        {
            GameData.canShowInfiniteMode = true;
            Scene.ClosePopup( "ClearPopup", CLEAR_RESULT.MAINSCENE );
        }
    }

    /// <summary>
    /// Pause-popup close handler: resumes time and the mask and calls SetBlindMode. When param is
    /// true, it reports the stage as failed and, in endless mode, saves the record.
    /// </summary>
    private void OnCallbackPause( object param )
    {
        Debugger.Assert(param != null, "PlaySceneHandler.OnCallbackPause :: param is null.");

        bool isGoMain = (bool)param;

        gameManager.IsStopTime = false;
        HOTween.Play("mask");
        gameManager.SetBlindMode();

        if(isGoMain)
        {
            DWATTHelper.endStageEvent(false, -1);

            if(!GameData.IsLevelMode())
            {
                gameManager.SaveRecord();
            }
        }
    }


	#region target method

    /// <summary>
    /// Dispatches taps by the tapped object's name and ignores every tap once the manager's state
    /// is CLEAR. The button sound plays for each tap that gets past that check, whether or not its
    /// name matched.
    /// </summary>
    private void OnClick( tk2dUIItem item )
    {
        string targetName = item.transform.gameObject.name;

        if( gameManager.State == GAME_STATE.CLEAR )
            return;

        // 일시정지
        if( targetName.Equals("menuButton") )
        {
            gameManager.IsStopTime = true;
            HOTween.Pause("mask");

            Scene.ShowPopup("PausePopup", null, OnCallbackPause);
        }
        // 도움말
        else if(targetName.Equals("questionButton"))
        {
            gameManager.IsStopTime = true;
            HOTween.Pause("mask");

            Scene.ShowPopup("HowToPlayPopup",null,(result)=>{
                gameManager.IsStopTime = false;
                HOTween.Play("mask");
            });
        }
        // 해답아이템
        else if( targetName.Equals("item_bomb") )
        {
            gameManager.IsStopTime = true;
            HOTween.Pause("mask");

            // Once the bomb help has been seen, the bomb costs coins at the current hint price;
            // with too few coins the store opens instead, and closing the store resumes play.
            if( PlayerPrefs.GetInt("WATCHED_BOMBHELP", 0) > 0 )
            {
                int cost = (int)(100 * Mathf.Pow(2, GameData.HintUseCount ));

                int haveCost = Wallet.GetItemCount("coin");
                if(haveCost < cost)
                {
                    Scene.ShowPopup("StorePopup", null, (result)=>{
                        myCoin.UpdateMyCoin();
                        gameManager.IsStopTime = false;
                        HOTween.Play("mask");
                    });
                }
                else
                {
                    // A paid bomb disables the hint button until OnHintComplete re-enables it, and
                    // raising HintUseCount doubles the next price.
                    gameManager.UseBombItem();
                    btnHint.GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,.5f);
                    btnHint.GetComponent<BoxCollider>().enabled = false;
                    Wallet.Use("coin", cost, null);
                    Wallet.Save();
                    myCoin.UpdateMyCoin();
                    ++GameData.HintUseCount;
                }
            }
            else
            {
                // The first bomb tap shows the item popup; a "buy" result uses the bomb. Whatever
                // the result, the help flag is saved, so later taps take the paid path.
                Scene.ShowPopup("UseItemPopup", ITEM.BOMB, (result)=>{
                    gameManager.IsStopTime = false;
                    HOTween.Play("mask");
                    string value = (string)result;
                    if(value.Equals("buy"))
                    {
                        gameManager.UseBombItem();
                        ++GameData.HintUseCount;
                        btnHint.GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,.5f);
                        btnHint.GetComponent<BoxCollider>().enabled = false;
                        myCoin.UpdateMyCoin();
                    }

                    PlayerPrefs.SetInt("WATCHED_BOMBHELP", 1);
                    PlayerPrefs.Save();
                    bombQuestion.SetActive(false);
                });
            }
        }
        //부스터 도움말
        else if( targetName.Equals("booster"))
        {
            gameManager.IsStopTime = true;
            HOTween.Pause("mask");

            // Booster help only explains; closing it resumes play and hides its question mark for
            // good through PlayerPrefs.
            Scene.ShowPopup("HelpPopup", "booster", (result)=>{
                gameManager.IsStopTime = false;
                HOTween.Play("mask");

                PlayerPrefs.SetInt("WATCHED_BOOSTERHELP", 1);
                PlayerPrefs.Save();
                boosterQuestion.SetActive(false);
            });
        }

        BMSoundHelper.Play("18_button", false, 1f);
    }

    /// <summary>
    /// Back key: opens the same pause popup as the menu button, with the same close handling as
    /// OnCallbackPause written inline.
    /// </summary>
    void OnEscape()
    {
        BMSoundHelper.Play("18_button", false, 1f);

        this.gameManager.IsStopTime = true;
        HOTween.Pause("mask");

        Scene.ShowPopup("PausePopup", null, (result)=>
            {
                this.gameManager.IsStopTime = false;
                HOTween.Play("mask");
                gameManager.SetBlindMode();

                // A true result means the player is leaving to the main scene, which ends the stage.
                // Endless mode saves its record before leaving.
                if((bool)result)
                    DWATTHelper.endStageEvent(false, -1);
                if((bool)result && !GameData.IsLevelMode())
                {
                    gameManager.SaveRecord();
                }
            } );
       
    }

	#endregion

	#endregion
}
