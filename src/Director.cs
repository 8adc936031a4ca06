/*
 * Sets up the app at launch and picks the first scene. Awake sets display options, listens for
 * wallet changes, fixes the game data set, initialises the platform and the Facebook SDK, and
 * shows the terms on Korean-language devices that have not agreed yet. Start switches ads on or
 * off according to purchase state, then opens the play scene with the first level if the rule
 * tutorial is not cleared, or the main scene otherwise. OnItemChanged turns ads off when an
 * "adfree" item arrives.
 */
using UnityEngine;
using PriveLio;
using Facebook.Unity;

public class Director : MonoBehaviour
{
    void Awake()
    {
        Screen.fullScreen = true;
        Application.targetFrameRate = 60;
        // Subscribed in Awake, before Start sets up ads, so OnItemChanged can react to purchases
        // made from then on.
        PriveLio.Wallet.itemChangedCallback += OnItemChanged;

        string dataset = PlayerPrefs.GetString("DataSet", string.Empty);

        // default gamedata
        dataset = "A";
        DataContainer<Data.Root>.SetPostfix(dataset);
        PlayerPrefs.SetString("DataSet", dataset);
        PlayerPrefs.Save();

        Platform.Init();

        Scene.EnableAndroidEscapeEvent = true;
        Handheld.StopActivityIndicator();


        // ActivateApp needs an initialised SDK, so when it is not ready yet the call is made from
        // the Init callback.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            // Initialize the Facebook SDK
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }

        if (Application.systemLanguage == SystemLanguage.Korean && !BMTerms.IsTermsAgree())
        {
            BMTerms.ShowTerms();
        }

            
    }
    void Start()
    {
        // Ads run only when IsRich is false; on the first run interstitials are also skipped for
        // 180 units of the AdManager.
        if(!PriveLio.Store.UncleBill.IsRich)
        {
            Context.AdManager.Run();

            if (Context.BMPlatform.isFirstRun)
            {
                Context.AdManager.SkipInterstitial(180);
            }
        }
        else
        {
            Context.AdManager.Stop();
            BannerAnchor.BannerActive = false;
        }

        PushAlarm.SpecialGiftRegister();

        //first run
        if (!DataContainer<Data.Root>.Data.gameData.record.isClearTutorialRule)
        {
            DataContainer<Data.Root>.Data.gameData.record.isLevelMode = true;
            DataContainer<Data.Root>.Data.gameData.record.isInfiniteMode = false;
            DataContainer<Data.Root>.Data.gameData.SaveContext();

            GameData.SetCurrentLevel(DataContainer<Data.Root>.Data.levelData[0]);

            Scene.ChangeTo("PlayScene");
            return;
        }

        Scene.ChangeTo("MainScene");
    }
    void OnItemChanged(InventoryItem item, int count)
    {
        PriveLio.Diagnostics.Debugger.Assert(item != null, "Director.InventoryItem : Item is null");
        // Only "adfree" is handled. Ads stop only while the banner is still active and the count
        // is positive, so a repeat notice or a zero count does nothing.
        switch(item.id)
        {
            case "adfree":
                if (BannerAnchor.BannerActive && count > 0)
                {
                    Context.AdManager.Stop();
                    BannerAnchor.BannerActive = false;
                }
                break;
        }
        
    }

    static bool sendTokenToAppsFlyer = false;
}
