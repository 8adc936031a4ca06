/*
 * Builds the level select grid. On every entry each level gets a LevelWidget, refilled with that
 * level's data. A widget is taken from the pool only for an index not yet built, so widgets are
 * kept across visits. The back button plays a click and returns to the main scene.
 */
using System.Collections.Generic;
using UnityEngine;
using PriveLio;
using Data;

/// <summary>
/// Level select: one pooled LevelWidget per level, refreshed on every entry.
/// </summary>
public class LevelSceneHandler : MonoBehaviour, IGameScene
{
    #region public fields

    public Transform container;

    #endregion

    #region private fields

    List<LevelWidget> widgets = new List<LevelWidget>();

    #endregion

    #region public methods

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        LevelData[] levels = DataContainer<Root>.Data.levelData;
        for (int i = 0; i < levels.Length; i++)
        {
            // A widget is made only when the list has no entry at index i. Level 7, for example,
            // lands in column 7 % 5 = 2 and row 7 / 5 = 1 (integer division), at x = 0 and y =
            // 3.6.
            if (widgets.Count <= i)
            {
                LevelWidget widget = BMPool.GetItem<LevelWidget>("LevelWidget", container);
                // Five widgets a row, rows 2.4 apart.
                widget.transform.localPosition = new Vector3(-4.8f + (i % 5) * 2.4f, 6.0f - (i / 5) * 2.4f, 0);
                widgets.Add(widget);
            }
            widgets[i].SetLevelInfo(levels[i]);
        }
    }

    public void OnLeaveScene()
    {
    }

    #endregion

    #region target methods

    private void OnClick(tk2dUIItem item)
    {
        if (item.gameObject.name.Equals("btnBack"))
            OnEscape();
    }

    private void OnEscape()
    {
        BMSoundHelper.Play("18_button", false, 1f);
        Scene.ChangeTo("MainScene");
    }

    #endregion
}
