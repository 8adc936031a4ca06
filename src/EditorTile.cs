/*
 * Editor board cell that shows a sprite and tint for a numeric tile type and keeps that type.
 */
using UnityEngine;

public class EditorTile : MonoBehaviour
{
    public enum COLORTILE
    {
        EMPTY = -2, DEFAULT = -1, RANDOM = 0, ORANGE, YELLOW, SKY, VIOLET, PINK, YELLOWGREEN, GREEN, BLUE
    }
    public COLORTILE type;
    public tk2dSprite sp;

    int tileInfo;//배치 타입,
    string[] sprites = new string[] { "editor", "basic_01", "basic_02", "basic_03", "basic_04", "basic_05", "basic_06", "basic_07", "basic_08" };
    /// <summary>
    /// Returns the inspector-set type, which SetBoardTile does not change.
    /// </summary>
    public int GetColorType { get { return (int)type; } }
    public int GetTileType { get { return tileInfo; } }
    public void SetBoardTile(int _type)
    {
        tileInfo = _type;
        if (_type == (int)COLORTILE.EMPTY)
        {
            sp.SetSprite(sprites[0]);
            sp.color = new Color(0, 0, 0, 1);
        }
        else if (_type == (int)COLORTILE.DEFAULT)
        {
            sp.SetSprite(sprites[0]);
            sp.color = new Color(1, 1, 1, 0.5f);
        }
        else
        {
            sp.color = new Color(1, 1, 1, 1);
            // _type must be 0 to 8 here: 0 (RANDOM) shows "editor", and ORANGE (1) shows
            // sprites[1].
            sp.SetSprite(sprites[_type]);
        }
    }
 
}
