/*
 * Runs the skin shop scene. On entering, it builds one pooled widget per skin the first time, or
 * refreshes the existing widgets on later entries, then updates the owned-skin counter and scrolls
 * the list to a start position chosen by the entry parameter. Other code calls its public methods
 * to refresh widget buttons and the coin display, and UpdateCoin animates a spend before taking
 * the coins from the wallet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Diagnostics;
using Data;

public class SkinSceneHandler : MonoBehaviour, IGameScene
{
    #region public fields

    [SerializeField]
    private Camera      cam;

    [SerializeField]
    GameObject          curtain;

    public tk2dUIScrollableArea scrollableArea;
    public Transform    container;
    public tk2dTextMesh skinCount;
    public MyCoin       myCoin;

    #endregion

    #region private fields

    List<SkinWidget>    widgets = new List<SkinWidget>();

    #endregion

    #region public methods

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        // param must be a string. "gift", "daily" or "none" pick a scroll offset, and later checks
        // win, so "daily" or a pending free skin sets 10.5 over the 55 set for "gift".
        Debugger.Assert(param != null, "SkinSceneHandler.OnEnterScene :: param is null.");

        string value = (string)param;
        myCoin.UpdateMyCoin();

        if(widgets.Count <= 0)
        {
            CreateWidget();
        }
        else
        {
            UpdateWidget();
        }

        SkinAmount();
        if(value.Equals("gift"))
            container.localPosition = new Vector3(0, 55, 0);
        if( value.Equals("daily") || GameData.IsGetSkinFree)
        {
            container.localPosition = new Vector3(0, 10.5f,0);
        }
        if( value.Equals("none") )
        {
            container.localPosition = new Vector3(0, 0, 0);
        }


        // The free-skin flag is consumed here, so the next entry does not reuse its offset.
        GameData.IsGetSkinFree = false;
    }

    public void OnLeaveScene()
    {
    }

    public void UpdateUseButtons()
    {
        for (int i = 0; i < widgets.Count; i++)
        {
            widgets[i].UpdateButtons();
        }
    }

    public void UpdateMyCoin()
    {
        myCoin.UpdateMyCoin();
    }

    /// <summary>
    /// The coins leave the wallet and are saved only when the count-down animation ends, while the
    /// skin counter refreshes at once.
    /// </summary>
    public void UpdateCoin( int _coin )
    {
            myCoin.GetComponentInChildren<CountAnimation>()
                .DoReverse( _coin, 1f, true, "F0", ()=>{
                    Wallet.Use("coin", _coin, null);
                    Wallet.Save();
                } );

        SkinAmount();
    }

    private void SkinAmount()
    {
        int count = 0;
        
        for (int i = 0; i < DataContainer<Root>.Data.skinData.Length; i++)
        {
            if(DataContainer<Root>.Data.skinData[i].record.IsPurchased == true)
            {
                count++;
            }

            
        }

        // The total shown is a fixed 20, not the length of skinData.
        skinCount.text = String.Format("{0}/20",count);
    }

    #endregion

    #region private methods

    /// <summary>
    /// Stacks widgets 4 units apart downward from y 6.3, so the third skin sits at -1.7. Content
    /// length is lastIndex×4+3; for example, 20 skins give 79. Each build marks the first skin
    /// purchased and saves it.
    /// </summary>
    private void CreateWidget() {
        Vector3 positionVector = Vector3.zero;
        positionVector.x = -3.0f;
        positionVector.y = 6.3f;
        positionVector.z = -1.0f;


        int lastIndex = 0;

        scrollableArea.VisibleAreaLength = 13f;
        for (int i = 0; i < DataContainer<Root>.Data.skinData.Length; i++) {
            SkinWidget widget = BMPool.GetItem<SkinWidget>("SkinWidget",container);

            Debugger.Assert(widget != null);
            widgets.Add(widget);

            if(i == 0)
            {
                DataContainer<Root>.Data.skinData[i].record.IsPurchased = true;
                DataContainer<Root>.Data.skinData[i].SaveContext();
            }

            widget.SetSkinInfo(DataContainer<Root>.Data.skinData[i]);
            lastIndex = i;

            positionVector.y = 6.3f - i*4;
            widget.transform.localPosition = positionVector;

        
        }

        scrollableArea.ContentLength = lastIndex*4 + 3;
    }

    /// <summary>
    /// Assumes widgets still holds one entry per skinData entry, in the order CreateWidget added
    /// them.
    /// </summary>
    private void UpdateWidget() {
        for (int i = 0; i < DataContainer<Root>.Data.skinData.Length; i++) {
            widgets[i].SetSkinInfo(DataContainer<Root>.Data.skinData[i]);
        }
    }

   
    #endregion

    #region target methods

    private void OnClickBack() {
        BMSoundHelper.Play("18_button", false, 1.0f);
        Scene.ChangeTo("MainScene", null);
    }

    private void OnEscape()
    {
        BMSoundHelper.Play("18_button", false, 1.0f);
        Scene.ChangeTo("MainScene", null);
    }

    #endregion
}
