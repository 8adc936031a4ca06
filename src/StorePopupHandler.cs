/*
 * Coin store dialog: each coin button buys a shop item through the store service and, on success,
 * credits coins, stops ads and refreshes the display. It also buys the ad-free item and restores
 * earlier non-consumable purchases. Input is locked behind a loading message while a store request
 * is pending.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class StorePopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public MyCoin	myCoin;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup( object param )
	{
		BMSoundHelper.Play( "20_popupIn", false );

		UpdateCoin();
	}
	
	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "21_popupOut", false );
	}

	void BuyItem( int _coin )
	{
		BMSoundHelper.Play( "18_button", false );

		// Item IDs follow the coin amount, so 300 becomes "300coins". The coins granted come from
		// the item's first reward, not from _coin.
		string itemId = string.Format( "{0}coins", _coin );

		ShopItem item = Context.UncleBill.GetShopItemByID( itemId );

		Scene.Lock( "Loading..." );

		Store.UncleBill.AskForBuy( item.GetPriceID (), item.consumable, ( success ) => {
			if ( success )
			{
				Context.AdManager.Stop ();

				Wallet.Gain( "coin", item.rewards[0].count );
				Wallet.Save();

				UpdateCoin();
			}

			// The lock is released whether or not the purchase succeeded.
			if ( Scene.IsLocked )
			{
				Scene.Unlock();
			}
		} );
	}

	void UpdateCoin()
	{
		myCoin.UpdateMyCoin();
	}

	void OnClickCoin300()
	{
		BuyItem( 300 );
	}

	void OnClickCoin1000()
	{
		BuyItem( 1000 );
	}

	void OnClickCoin2100()
	{
		BuyItem( 2100 );
	}

	void OnClickCoin4500()
	{
		BuyItem( 4500 );
	}

	void OnClickCoin10000()
	{
		BuyItem( 10000 );
	}

	void OnClickRestore()
	{
		BMSoundHelper.Play( "18_button", false );

		Scene.Lock( "Loading..." );

		Store.UncleBill.RestoreAllPurchases( ( items ) =>{
			Scene.Unlock();

			if ( items != null )
			{
				foreach ( string priceId in items )
				{
					ShopItem s = Context.UncleBill.GetShopItemByPriceID( priceId );
					if ( s != null && !s.consumable )
					{
						Context.AdManager.Stop ();

						ShopItem.Package rwd = s.rewards[ 0 ];
						InventoryItem inv = Wallet.Get( rwd.itemId );
						// A restored item is credited only if the wallet holds none of its reward
						// item, so repeated restores do not stack it. Consumables and unknown
						// price IDs are skipped.
						if ( inv == null || inv.count == 0 )
						{
							Debug.Log( "UncleBill.UpdateInventory.. Restoring : " + s.name );
							Wallet.Gain( s );
							Wallet.Save();
						}
					}
					else
					{
						Debug.Log( "UncleBill.UpdateInventory Skipping Item : " + priceId );
					}
				}
			}

			// The restored flag is set even when items is null.
			PlayerPrefs.SetInt( "PriveLioPlatform.UncleBill.Restored", 1 );
			PlayerPrefs.Save();

		} );
	}

	void OnClickAdFree()
	{
		BMSoundHelper.Play( "18_button", false );

		const string itemId = "adfree";
		ShopItem item = Context.UncleBill.GetShopItemByID( itemId );
		Debugger.Assert( item != null, "shopItem not found : " + itemId );

		Scene.Lock( "Loading..." );

		Store.UncleBill.AskForBuy( item.GetPriceID (), item.consumable, ( success ) => {
			Scene.Unlock();

			if ( success )
			{
				Context.AdManager.Stop ();

				Wallet.Gain( "adfree", item.rewards[0].count );
				Wallet.Save();

				// Hides the banner once the ad-free item is bought.
				if ( BannerAnchor.BannerActive )
				{
					BannerAnchor.BannerActive = false;
				}
			}

			if ( Scene.IsLocked )
			{
				Scene.Unlock();
			}
		} );
	}

	void OnClickClose()
	{
		// The close button plays the popup-out sound rather than the button sound.
		BMSoundHelper.Play( "21_popupOut", false );

		Scene.ClosePopup( "StorePopup" );
	}

	void OnEscape()
	{
		BMSoundHelper.Play( "21_popupOut", false );

		Scene.ClosePopup( "StorePopup" );
	}
}
