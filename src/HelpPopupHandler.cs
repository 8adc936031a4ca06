/*
 * Shows one of three help panels, chosen by a string parameter, when the popup opens, and plays
 * the popup sounds on enter and leave. Either a click on any item or the escape callback closes
 * the "HelpPopup" popup by name.
 */
using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using PriveLio;
using PriveLio.Diagnostics;
using Data;
using SBS;

public class HelpPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public GameObject		boosterHelp;
	public GameObject		penaltyHelp;
	public GameObject		touchHelp;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup( object param )
	{
		Debugger.Assert( param != null, "HelpPopupHandler.OnEnterPopup :: param is null." );
		BMSoundHelper.Play( "20_popupIn", false );

		// The parameter must be a string. Any value other than "booster", "penalty" or "touch"
		// leaves all three panels in whatever active state they already had.
		string s = (string)param;


		if ( s.Equals( "booster" ) )
		{
			boosterHelp.SetActive( true );
			penaltyHelp.SetActive( false );
			touchHelp.SetActive( false );
		}
		else if ( s.Equals( "penalty" ) )
		{
			boosterHelp.SetActive( false );
			penaltyHelp.SetActive( true );
			touchHelp.SetActive( false );

			// Records that the penalty help has been shown, and saves at once so the flag is
			// written to storage.
			PlayerPrefs.SetInt( "FIRST_PENALTY", 1 );
			PlayerPrefs.Save();
		}
		else if ( s.Equals( "touch" ) )
		{
			boosterHelp.SetActive( false );
			penaltyHelp.SetActive( false );
			touchHelp.SetActive( true );
		}
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "21_popupOut", false );
	}

	void OnClick( tk2dUIItem item )
	{
		BMSoundHelper.Play( "18_button", false );

		Scene.ClosePopup( "HelpPopup" );
	}

	void OnEscape()
	{
		BMSoundHelper.Play( "21_popupOut", false );

		Scene.ClosePopup( "HelpPopup" );
	}
	
}
