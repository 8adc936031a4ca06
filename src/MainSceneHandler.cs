/*
 * Runs the main menu. Entering refreshes the coin display and then shows at most one thing:
 * endless mode when it was flagged to open, otherwise the daily reward when one is due, otherwise
 * the gift offer. Buttons save the mode flags before switching to levels, and open endless, skins
 * or a popup. The back key asks before quitting.
 */
using System;
using UnityEngine;
using PriveLio;
using Data;

/// <summary>
/// Main menu: levels, endless mode, time mode and skins; on entry the endless offer, the daily reward
/// or the gift, whichever is due first.
/// </summary>
public class MainSceneHandler : MonoBehaviour, IGameScene
{
    #region public fields

    public MyCoin myCoin;

    #endregion

    #region public methods

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        myCoin.UpdateMyCoin();

        // Set when the endless offer after a level was accepted.
        if (GameData.canShowInfiniteMode)
        {
            GameData.canShowInfiniteMode = false;
            // The flag is cleared first so the next entry does not open endless mode again.
            OpenEndless();
        }
        else if (!ShowDailyReward())
        {
            ShowGift();
        }
    }

    public void OnLeaveScene()
    {
    }

    #endregion

    #region private methods

    /// <summary>
    /// Day N counts from the first reward date; each of the seven days pays once.
    /// </summary>
    private bool ShowDailyReward()
    {
        string today = DateTime.Now.ToString("yyyy/MM/dd");
        // The first call stores today as the first reward date, so that day counts as day 0.
        if (PlayerPrefs.GetString("FIRST_REWARD", string.Empty) == string.Empty)
        {
            PlayerPrefs.SetString("FIRST_REWARD", today);
            PlayerPrefs.Save();
        }

        // Both strings parse to midnight, so Days counts whole calendar days: a first date four
        // days back gives day 4 and the key GET_REWARD_4.
        int day = (DateTime.Parse(today) - DateTime.Parse(PlayerPrefs.GetString("FIRST_REWARD"))).Days;
        // After day 6, or when that day's flag is already set, nothing is shown and false lets the
        // caller offer the gift instead.
        if (day < 0 || day > 6 || PlayerPrefs.GetInt("GET_REWARD_" + day, 0) > 0)
            return false;

        Scene.ShowPopup("DailyRewardPopup", null, (result) => {
            myCoin.UpdateMyCoin();
            // A true result sets the free-skin flag and opens the skin scene in daily mode.
            if ((bool)result)
            {
                GameData.IsGetSkinFree = true;
                Scene.ChangeTo("SkinScene", "daily");
            }
        });
        return true;
    }

    private void ShowGift()
    {
        // This is skipped when the skin at index 15 is already owned. Closing the gift popup
        // always leads to the skin scene, whatever the result.
        if (!GameData.CanShowGiftPopup() || DataContainer<Root>.Data.skinData[15].record.IsPurchased)
            return;

        Scene.ShowPopup("GiftPopup", null, (result) => {
            Scene.ChangeTo("SkinScene", "gift");
        });
    }

    private void OpenEndless()
    {
        // Without the endless purchase, the locked popup opens and the coin display is refreshed
        // when it closes.
        if (!DataContainer<Root>.Data.gameData.record.isPurchasedInfiniteMode)
        {
            Scene.ShowPopup("LockedPopup", "locked", (result) => {
                myCoin.UpdateMyCoin();
            });
            return;
        }

        DataContainer<Root>.Data.gameData.record.isLevelMode = false;
        DataContainer<Root>.Data.gameData.record.isInfiniteMode = true;
        DataContainer<Root>.Data.gameData.SaveContext();
        GameData.ResetInfiniteMode();

        Scene.ChangeTo("PlayScene");
    }

    #endregion

    #region target methods

    private void OnClick(tk2dUIItem item)
    {
        string name = item.gameObject.name;

        if (name.Equals("btnLevels"))
        {
            DataContainer<Root>.Data.gameData.record.isLevelMode = true;
            DataContainer<Root>.Data.gameData.record.isInfiniteMode = false;
            DataContainer<Root>.Data.gameData.SaveContext();

            Scene.ChangeTo("LevelScene");
        }
        else if (name.Equals("btnEndless"))
        {
            OpenEndless();
        }
        else if (name.Equals("btnTime"))
        {
            Scene.ShowPopup("LockedPopup", "comming");
        }
        else if (name.Equals("btnSkin"))
        {
            Scene.ChangeTo("SkinScene", "none");
        }

        // This runs after every click, even for a name matched by none of the branches above.
        BMSoundHelper.Play("18_button", false, 1f);
    }

    private void OnEscape()
    {
        BMSoundHelper.Play("18_button", false, 1f);

        Scene.ShowPopup("ExitPopup", null, (result) => {
            if ((bool)result)
                Application.Quit();
        });
    }

    #endregion
}
