/*
 * Shows a locked-content dialog whose text, layout and coin display depend on a string type passed
 * at open time, and handles its button. For "locked", pressing the button with at least 500 coins
 * buys the endless mode, saves the record, spends the coins and closes; with fewer coins it opens
 * the store instead. The other types only close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using PriveLio;
using PriveLio.Diagnostics;
using Data;

public class LockedPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public tk2dTextMesh		title;
	public tk2dTextMesh		button;
	public tk2dTextMesh		content;
	public MyCoin			myCoin;

	/// <summary>
	/// Holds the type from OnEnterPopup so OnClick knows which action the button performs.
	/// </summary>
	private string			type = string.Empty;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup( object param )
	{
		Debugger.Assert( param != null, "LockedPopupHandler.OnEnterPopup :: param is null." );

		type = (string)param;

		Init( type );

		myCoin.UpdateMyCoin();

		BMSoundHelper.Play( "20_popupIn", false );
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "21_popupOut", false );
	}

	/// <summary>
	/// Public so other code can refresh the coin display while this popup stays open.
	/// </summary>
	public void UpdateCoin()
	{
		myCoin.UpdateMyCoin();
	}

	/// <summary>
	/// Unknown types change nothing, so the texts, positions and coin display keep their state from
	/// the previous opening.
	/// </summary>
	void Init( string _type )
	{
		if ( _type.Equals( "locked" ) )
		{
			title.text = "Locked";
			title.scale = Vector3.one * 0.5f;
			title.transform.localPosition = new Vector3( 0.58f, 6.13f, -1f );
			title.transform.Find( "icon" ).localPosition = new Vector3( -2.09f, 0.1f, 0 );

			content.transform.Find( "lock" ).gameObject.SetActive( true );

			// The ^C sequences are tk2d inline colour codes; they show as colours only when inline
			// styling is enabled on the text mesh.
			if( GameData.IsLevelMode() )
				content.text = "to ^C1FCFC1FFunlock ^CFFFFFFFFthe ^C1FCFC1FFEndless ^CFFFFFFFFmode.";
			else
				content.text = "to unlock the Levels mode.";

			button.text = "UNLOCK!";

			myCoin.gameObject.SetActive( true );
		}
		else if ( _type.Equals( "comming" ) )
		{
			title.text = "Coming Soon";
			title.scale = Vector3.one * 0.4f;
			title.transform.localPosition = new Vector3( 0.3f, 6.13f, -1f );
			title.transform.Find( "icon" ).localPosition = new Vector3( -2.79f, 0.1f, 0 );

			content.transform.Find( "lock" ).gameObject.SetActive( false );
			content.text = "Please wait, the Time mode\nis coming soon.";

			button.text = "OK!";

			myCoin.gameObject.SetActive( false );
		}
		else if ( _type.Equals( "skin" ) )
		{
			title.text = "Locked";
			title.scale = Vector3.one * 0.5f;
			title.transform.localPosition = new Vector3( 0.58f, 6.13f, -1f );
			title.transform.Find( "icon" ).localPosition = new Vector3( -2.09f, 0.1f, 0 );

			content.transform.Find( "lock" ).gameObject.SetActive( false );
			content.text = "You need to unlock\nthe Level mode.";

			button.text = "OK";

			myCoin.gameObject.SetActive( false );
		}
	}

	void OnClick( tk2dUIItem item )
	{
		string name = item.gameObject.name;

		if ( name.Equals( "button" ) )
		{
			if ( type.Equals( "locked" ) )
			{
				// 500 is the unlock price, and the same amount is spent below.
				int coin = Wallet.GetItemCount( "coin" );

				if( coin < 500 )
				{
					Scene.ShowPopup( "StorePopup" );
				}
				else
				{
					DataContainer<Data.Root>.Data.gameData.record.isPurchasedInfiniteMode = true;
					DataContainer<Root>.Data.gameData.SaveContext();

					Wallet.Use( "coin", 500 );
					Wallet.Save();

					myCoin.UpdateMyCoin();

					Scene.ClosePopup( "LockedPopup" );
				}
			}
			else
			{
				Scene.ClosePopup( "LockedPopup" );
			}
		}
		else if ( name.Equals( "btnClose" ) )
		{
			Scene.ClosePopup( "LockedPopup" );
		}

		// The button sound plays for every click, including item names that match no branch.
		BMSoundHelper.Play( "18_button", false );
	}

	void OnEscape()
	{
		BMSoundHelper.Play( "21_popupOut", false );

		Scene.ClosePopup( "LockedPopup" );
	}
}
