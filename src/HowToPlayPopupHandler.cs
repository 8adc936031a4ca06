/*
 * Plays the popup sounds for the how-to-play dialog and closes it by name from the close button or
 * escape. The scroll-page callbacks have empty bodies, so page changes need no handling here.
 */
using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using PriveLio;
using Data;
using SBS;

public class HowToPlayPopupHandler : MonoBehaviour, IPopupWnd, IScrollPage
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public tk2dUIScrollPage	scrollPage;
	
	public void DoDataExchange()
	{
	}

	public void OnEnterPopup( object param )
	{
		BMSoundHelper.Play( "20_popupIn", false );
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "21_popupOut", false );
	}

	public void OnChangedPage( tk2dUIScrollPage scrollPage, GameObject page, int pageIndex )
	{
	}

	public void OnUpdatePage( tk2dUIScrollPage scrollPage, GameObject page, int pageIndex )
	{
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "18_button", false );

		Scene.ClosePopup( "HowToPlayPopup" );
	}

	void OnEscape()
	{
		// Unlike OnClickClose, closing through escape plays no button sound.
		Scene.ClosePopup( "HowToPlayPopup" );
	}
}
