/*
 * Confirms buying a Stop or Bomb item for coins, with a price that doubles with each earlier use.
 * With enough coins, the balance animates down, then the coins are spent and saved and the popup
 * closes with "buy"; with too few, the store opens. A flag blocks further clicks and escape
 * meanwhile.
 */
using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using PriveLio;
using Data;

public class UseItemPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	public tk2dTextMesh		itemName;
	public tk2dTextMesh		txtExplain;
	public tk2dTextMesh		txtQuestion;
	public tk2dTextMesh		txtCost;
	public tk2dSprite 		sprItem;
	public MyCoin			mycoin;

	private bool isClick;
	private int cost;

	public void DoDataExchange()
	{
	}
	
	public void OnEnterPopup( object param )
	{
		ITEM item = (ITEM)param;
		Init ( item );
		mycoin.UpdateMyCoin();

		isClick = false;
		BMSoundHelper.Play( "20_popupIn", false );
	}
	
	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "21_popupOut", false );
	}

	void Init( ITEM _item  )
	{
		int count = 0;
		if ( _item == ITEM.STOP )
		{
			itemName.text = "Stop";
			txtExplain.text = "Stops time for 10 seconds.";
			txtQuestion.text = "Do you want to use 'Stop'?";	
			sprItem.SetSprite( "icon_time" );
			sprItem.scale = Vector3.one * 1.2f;
			count = GameData.StopUseCount;
		}
		else if ( _item == ITEM.STOP_INFINITE )
		{
			itemName.text = "Stop";
			txtExplain.text = "Stops spawn for 10 seconds.";
			txtQuestion.text = "Do you want to use 'Stop'?";	
			sprItem.SetSprite( "icon_time" );
			sprItem.scale = Vector3.one * 1.2f;
			count = GameData.StopUseCount;
		}
		else
		{
			itemName.text = "Bomb";
			txtExplain.text = "Removes 2 pairs of tiles.";
			txtQuestion.text = "Do you want to use 'Bomb'?";	
			sprItem.SetSprite( "icon_bumb" );
			sprItem.scale = Vector3.one * 1.2f;
			count = GameData.HintUseCount;
		}

		// Cost is 100 * 2^count, so 0 earlier uses cost 100 and 3 cost 800. STOP and STOP_INFINITE
		// share StopUseCount.
		cost = (int)(100.0f * Mathf.Pow( 2, count ));
		txtCost.text = string.Format( "{0}", cost );
	}

	void OnClick( tk2dUIItem item )
	{
		string name = item.gameObject.name;

		// isClick stays true after buy or close, so double taps and escape cannot spend or close
		// twice.
		if( isClick ) return;

		if ( name.Equals( "btnBuy" ) )
		{
			isClick = true;
			int coin = Wallet.GetItemCount( "coin" );
			
			if( coin >= cost )
			{
				// Coins are deducted only after the count-down animation finishes, and the popup
				// then closes with "buy".
				mycoin.GetComponentInChildren<CountAnimation>().DoReverse( cost, 1f, true, "F0", ()=>{
					Wallet.Use( "coin", cost );
					Wallet.Save();

					Scene.ClosePopup( "UseItemPopup", "buy" );
				});
			}
			else
			{
				Scene.ShowPopup( "StorePopup", null, ( result )=>{
					// Clicks are enabled again once the store closes, so the player can retry with
					// the new balance.
					isClick = false;
				});
			}
		}
		else if ( name.Equals( "btnClose" ) )
		{
			isClick = true;
			Scene.ClosePopup( "UseItemPopup", "close" );
		}

		BMSoundHelper.Play( "18_button", false );
	}
	
	void OnEscape()
	{
		if( isClick ) return;
		BMSoundHelper.Play( "21_popupOut", false );

		Scene.ClosePopup( "UseItemPopup", "close" );
	}
}
