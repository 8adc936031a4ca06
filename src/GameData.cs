/*
 * Static game state shared across scenes: the current level, infinite-mode progress and counters,
 * the chosen skin theme, and a table of tile sprite names per theme. SetClearData routes a
 * finished game to level-mode or infinite-mode handling, chosen by the stored record's isLevelMode
 * flag. Level mode updates the current level's record, and infinite mode updates best score and
 * best level in the game data record. Each path logs an analytics event that reads
 * GM.BoosterCount, so GM must be set first. Setting InfiniteLevel to 0 also clears the stop and
 * hint counters.
 */
using UnityEngine;
using System;
using Data;

public static class GameData
{
    /// <summary>
    /// Read only for its BoosterCount in the clear analytics events; it must be assigned before
    /// SetClearData runs.
    /// </summary>
    public static GameManager GM;
    static LevelData curLevel;
    public static LevelData CurrentLevel { get { return curLevel; } private set { curLevel = value; } }
    static LevelData clearLevel;                                                // 클리어 했을때 진행중이던 curLevel을 넣어버림.
    static int clearTime;                                                     // 클리어 점수, 시간
    static int clearGrade;


    #region ofType game & BM
    public static bool IsGetSkinFree = false;
    public static bool canShowInfiniteMode = false;
    static int infLevel = 0;
    /// <summary>
    /// The setter is private, so the level changes only through the increments and reset below, and
    /// going back to 0 starts the stop and hint counts fresh.
    /// </summary>
    public static int InfiniteLevel
    {
        get { return infLevel; }
        private set {
            infLevel = value;
            if(infLevel == 0)
            {
                StopUseCount = 0;
                HintUseCount = 0;
            }
        }
    }
    public static int NewUpGrade { get; set; }//point up
    public static int StopUseCount { get; set; }// stop use count in inf
    public static int HintUseCount { get; set; }// hint use count in inf
    public static int ThemeIndex { get; set; }//skin select
    #endregion

    #region 클리어 이후 상황에 대한 정보 갱신
    /// <summary>
    /// isOutSelf is used only on the infinite-mode path, where it picks the "InfiniteOUT" event
    /// name instead of "InfiniteClear".
    /// </summary>
    public static void SetClearData(ClearInfo _info, bool isOutSelf = false)
    {
        // 각각 클리어 정보를 갱신해준다
        if (IsLevelMode())
            LevelModeClear(_info);
        else
            InfiniteModeClear(_info, isOutSelf);
    }

    /// <summary>
    /// Reads the flag from the stored game data record each time, so it follows whatever mode was
    /// last saved there.
    /// </summary>
    public static bool IsLevelMode()
    {
        if (DataContainer<Root>.Data.gameData.record.isLevelMode)
            return true;
        else
            return false;
    }

    public static void SetCurrentLevel(LevelData _level)
    {
        curLevel = _level;
    }

    #endregion

    #region 인피니트 모드 클리어 시

    /// <summary>
    /// The bonus grows by 100 per level and is capped: level 5 adds 600, and level 39 or higher
    /// adds 4000. The saved score includes the bonus, and the level advances only after the save.
    /// </summary>
    public static void SaveInfClearInfo(int _score, int _booster)
    {
        int addScore = (InfiniteLevel + 1) * 100;
        if (addScore >= 4000)//최대 4000
            addScore = 4000;
        _score += addScore;
        DataContainer<Root>.Data.gameData.record.infScore = _score;//주는거 포함해서 점수
        DataContainer<Root>.Data.gameData.record.infBooster = _booster;
        DataContainer<Root>.Data.gameData.SaveContext();
        InfiniteLevel++;
    }

    /// <summary>
    /// Clears the saved score and booster, saves, and sets the level to 0, which also resets the
    /// stop and hint counters.
    /// </summary>
    public static void ResetInfiniteMode()
    {
        DataContainer<Root>.Data.gameData.record.infScore = 0;
        DataContainer<Root>.Data.gameData.record.infBooster = 0;
        DataContainer<Root>.Data.gameData.SaveContext();
        InfiniteLevel = 0;
    }
    #endregion

    #region 주간 무료 상점 아이템 보여줄 주기인지 체크

    /// <summary>
    /// Formats the install time to whole seconds and parses it back, then measures the time elapsed
    /// up to now.
    /// </summary>
    public static bool CanShowGiftPopup()
    {
        var _installStr = PriveLio.Profile.InstallTime.ToString("yyyy/MM/dd HH:mm:ss");
        var _diffSpan = (System.DateTime.Now - System.DateTime.Parse(_installStr));
        int _diffDays = _diffSpan.Days;
        int _diffHours = _diffSpan.Hours;

        Debug.Log("---------   today : " + System.DateTime.Now + "  , install : " + System.DateTime.Parse(_installStr) + "    , hours; " + _diffHours + "   , days : " + _diffDays);
        // True once at least 12 hours have passed: 11h59m gives false, 12h gives true, and 1 day
        // 2h gives true; an install time in the future gives false.
        if (_diffDays > 0 || _diffHours > 11)
        {
            return true;
        }

        return false;
    }
    #endregion

    #region LEVEL MODE, 실제 클리어 시 계산되는 정보

    /// <summary>
    /// CurrentLevel must have been set through SetCurrentLevel, since its record is changed and
    /// saved here.
    /// </summary>
    static void LevelModeClear(ClearInfo _info)
    {
        // 점수를 비교해서 갱신
        // 레벨 완료를 표시
        clearLevel = CurrentLevel;
        clearTime = _info.ClearTime;
        clearGrade = _info.Grade;
        NewUpGrade = 0;
        clearLevel.record.Cleared = true;
        // Best score and grade only ever rise; a lower result leaves them as they are.
        if (_info.Score > clearLevel.record.BestScore) clearLevel.record.BestScore = _info.Score;
        if (clearGrade > clearLevel.record.Grade)
        {
            // Counts the grade steps gained: stored grade 1 and a new grade 3 give NewUpGrade 2.
            // It stays 0 when the grade does not improve.
            NewUpGrade = clearGrade - clearLevel.record.Grade;
            clearLevel.record.Grade = clearGrade;
        }
        clearLevel.SaveContext();

        // index is zero-based, so index 0 is logged as "Stage_1".
        string params1 = string.Format("Stage_{0}", clearLevel.index + 1);
        string params2 = string.Format("Score_{0}", _info.Score);
        string params3 = string.Format("booster_{0}", GM.BoosterCount);
        DWATTHelper.logEvent("LevelClear", params1, params2, params3);
    }

    #endregion

    #region INFINITE MODE, 실제 클리어 시 계산되는 정보

    /// <summary>
    /// Best score and best level are each saved only when they beat the stored value.
    /// </summary>
    static void InfiniteModeClear(ClearInfo _info, bool _isOut)
    {
        int _score = _info.Score;
        int _reward = _info.RewardCoin;

        // 점수를 비교해서 갱신
        if (_score > DataContainer<Root>.Data.gameData.record.infBestScore)
        {
            DataContainer<Root>.Data.gameData.record.infBestScore = _score;
            DataContainer<Root>.Data.gameData.SaveContext();
        }

        // 레벨 수를 비교해서 갱신
        if (InfiniteLevel > DataContainer<Root>.Data.gameData.record.infBestLevel)
        {
            DataContainer<Root>.Data.gameData.record.infBestLevel = InfiniteLevel;
            DataContainer<Root>.Data.gameData.SaveContext();
        }

        // 현재 레벨 +1
        InfiniteLevel++;

        string params1 = string.Format("Stage_{0}", InfiniteLevel);
        string params2 = string.Format("Score_{0}", _info.Score);
        string params3 = string.Format("booster_{0}", GM.BoosterCount);

        if (_isOut)
            DWATTHelper.logEvent("InfiniteOUT", params1, params2, params3);
        else
            DWATTHelper.logEvent("InfiniteClear", params1, params2, params3);
    }
    #endregion
    /// <summary>
    /// theme index => style number => tile name
    /// </summary>
    public static string[][] SKIN_THEME = new string[][] { 
        new string[] { "block", "basic_01", "basic_02", "basic_03", "basic_04", "basic_05", "basic_06", "basic_07", "basic_08" },
        new string[] { "block", "block_skin_starfinder_1", "block_skin_starfinder_2", "block_skin_starfinder_3", "block_skin_starfinder_4", "block_skin_starfinder_5", "block_skin_starfinder_6", "block_skin_starfinder_7", "block_skin_starfinder_8" },
        new string[] { "block", "block_skin_animal_1", "block_skin_animal_2", "block_skin_animal_3", "block_skin_animal_4", "block_skin_animal_5", "block_skin_animal_6", "block_skin_animal_7", "block_skin_animal_8" },
        new string[] { "block", "block_skin_fruit_1", "block_skin_fruit_2", "block_skin_fruit_3", "block_skin_fruit_4", "block_skin_fruit_5", "block_skin_fruit_6", "block_skin_fruit_7", "block_skin_fruit_8" },
        new string[] { "block", "block_skin_woodblock_1", "block_skin_woodblock_2", "block_skin_woodblock_3", "block_skin_woodblock_4", "block_skin_woodblock_5", "block_skin_woodblock_6", "block_skin_woodblock_7", "block_skin_woodblock_8" },
        new string[] { "block", "block_skin_weather_1", "block_skin_weather_2", "block_skin_weather_3", "block_skin_weather_4", "block_skin_weather_5", "block_skin_weather_6", "block_skin_weather_7", "block_skin_weather_8" },
        new string[] { "block", "block_skin_Block_1", "block_skin_Block_2", "block_skin_Block_3", "block_skin_Block_4", "block_skin_Block_5", "block_skin_Block_6", "block_skin_Block_7", "block_skin_Block_8" },
        new string[] { "block", "block_skin_wordcookies_1", "block_skin_wordcookies_2", "block_skin_wordcookies_3", "block_skin_wordcookies_4", "block_skin_wordcookies_5", "block_skin_wordcookies_6", "block_skin_wordcookies_7", "block_skin_wordcookies_8" },
        new string[] { "block", "block_skin_halloween_1", "block_skin_halloween_2", "block_skin_halloween_3", "block_skin_halloween_4", "block_skin_halloween_5", "block_skin_halloween_6", "block_skin_halloween_7", "block_skin_halloween_8" },
        new string[] { "block", "block_skin_universe_1", "block_skin_universe_2", "block_skin_universe_3", "block_skin_universe_4", "block_skin_universe_5", "block_skin_universe_6", "block_skin_universe_7", "block_skin_universe_8" },
        new string[] { "block", "block_skin_popstar_1", "block_skin_popstar_2", "block_skin_popstar_3", "block_skin_popstar_4", "block_skin_popstar_5", "block_skin_popstar_6", "block_skin_popstar_7", "block_skin_popstar_8" },
        new string[] { "block", "block_skin_Solitaire_1", "block_skin_Solitaire_2", "block_skin_Solitaire_3", "block_skin_Solitaire_4", "block_skin_Solitaire_5", "block_skin_Solitaire_6", "block_skin_Solitaire_7", "block_skin_Solitaire_8" },
        new string[] { "block", "block_skin_wordcrush_1", "block_skin_wordcrush_2", "block_skin_wordcrush_3", "block_skin_wordcrush_4", "block_skin_wordcrush_5", "block_skin_wordcrush_6", "block_skin_wordcrush_7", "block_skin_wordcrush_8" },
        new string[] { "block", "block_skin_food_1", "block_skin_food_2", "block_skin_food_3", "block_skin_food_4", "block_skin_food_5", "block_skin_food_6", "block_skin_food_7", "block_skin_food_8" },
        new string[] { "block", "block_skin_pocketball_1", "block_skin_pocketball_2", "block_skin_pocketball_3", "block_skin_pocketball_4", "block_skin_pocketball_5", "block_skin_pocketball_6", "block_skin_pocketball_7", "block_skin_pocketball_8" },
        new string[] { "block", "block_skin_gostop_1", "block_skin_gostop_2", "block_skin_gostop_3", "block_skin_gostop_4", "block_skin_gostop_5", "block_skin_gostop_6", "block_skin_gostop_7", "block_skin_gostop_8" },
        new string[] { "block", "block_skin_tropical_1", "block_skin_tropical_2", "block_skin_tropical_3", "block_skin_tropical_4", "block_skin_tropical_5", "block_skin_tropical_6", "block_skin_tropical_7", "block_skin_tropical_8" },
        new string[] { "block", "block_skin_landmark_1", "block_skin_landmark_2", "block_skin_landmark_3", "block_skin_landmark_4", "block_skin_landmark_5", "block_skin_landmark_6", "block_skin_landmark_7", "block_skin_landmark_8" },
        new string[] { "block", "block_skin_can_1", "block_skin_can_2", "block_skin_can_3", "block_skin_can_4", "block_skin_can_5", "block_skin_can_6", "block_skin_can_7", "block_skin_can_8" },
        new string[] { "block", "block_skin_mahjong_1", "block_skin_mahjong_2", "block_skin_mahjong_3", "block_skin_mahjong_4", "block_skin_mahjong_5","block_skin_mahjong_6", "block_skin_mahjong_7", "block_skin_mahjong_8" }
    };

}
