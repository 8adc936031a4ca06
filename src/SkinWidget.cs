using UnityEngine;
using PriveLio;
using Data;

/// <summary>
/// Pooled row of the skin list: the skin's name and its price, or "use" / "in use" once owned.
/// </summary>
public class SkinWidget : BMRecycler
{
	public tk2dTextMesh txtName;
	public tk2dTextMesh txtButton;
	public tk2dSprite icon;

	/// <summary>
	/// Set while the scene builds its widgets after a free-skin reward; the next skin taken is free.
	/// </summary>
	static bool isFreeSkin;

	SkinData skin;

	public void SetSkinInfo(SkinData _skin)
	{
		skin = _skin;
		isFreeSkin = GameData.IsGetSkinFree;
		txtName.text = skin.name;
		icon.SetSprite(GameData.SKIN_THEME[skin.order][1]);
		UpdateButtons();
	}

	public void UpdateButtons()
	{
		if (!skin.record.IsPurchased)
			txtButton.text = isFreeSkin ? "FREE" : string.Format("{0}", skin.cost);
		else if (GameData.ThemeIndex == skin.order)
			txtButton.text = "in use";
		else
			txtButton.text = "use";
	}

	void OnClick(tk2dUIItem item)
	{
		SkinSceneHandler handler = GetComponentInParent<SkinSceneHandler>();

		if (skin.record.IsPurchased)
		{
			GameData.ThemeIndex = skin.order;
		}
		else if (isFreeSkin)
		{
			isFreeSkin = false;
			Purchase();
			handler.UpdateCoin(0);
		}
		else if (Wallet.GetItemCount("coin") >= skin.cost)
		{
			Purchase();
			handler.UpdateCoin(skin.cost);
		}
		else
		{
			Scene.ShowPopup("StorePopup", null, (result) => {
				handler.UpdateMyCoin();
			});
		}

		handler.UpdateUseButtons();
		BMSoundHelper.Play("18_button", false, 1f);
	}

	void Purchase()
	{
		skin.record.IsPurchased = true;
		skin.SaveContext();
	}
}
