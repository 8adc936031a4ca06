using UnityEngine;

/// <summary>
/// Pooled colour tile; its sprite follows the skin in use and the blind mark the BLIND_MODE setting.
/// </summary>
public class ColorTile : BMRecycler
{
	public tk2dSprite sprite;
	public GameObject blindMark;

	public void SetColor(int colorIndex)
	{
		sprite.SetSprite(GameData.SKIN_THEME[GameData.ThemeIndex][colorIndex]);
		blindMark.SetActive(PlayerPrefs.GetInt("BLIND_MODE", 0) > 0);
		blindMark.GetComponent<tk2dTextMesh>().text = colorIndex.ToString();
	}

	public override void Reset()
	{
		base.Reset();
		transform.localScale = Vector3.one;
		sprite.color = new Color(1f, 1f, 1f, 1f);
	}
}
