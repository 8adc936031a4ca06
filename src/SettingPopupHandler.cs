/*
 * Settings dialog: loads the sound, notification and blind-mode toggles from stored state on open
 * and writes each toggle back when it changes. It also opens the tutorial popup or the how-to-play
 * popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using PriveLio;

public class SettingPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public tk2dUIToggleButton 	sfx;
	public tk2dUIToggleButton 	bgm;
	public tk2dUIToggleButton 	noti;
	public tk2dUIToggleButton 	blind;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup( object param )
	{
		sfx.IsOn = BMSoundHelper.EnableSFX;
		bgm.IsOn = BMSoundHelper.EnableBGM;
		// GET_NOTIFICATION is stored inverted: 0, which is also the default, means on, so the
		// toggle shows on for 0.
		noti.IsOn = PlayerPrefs.GetInt( "GET_NOTIFICATION", 0 ) == 0;
		blind.IsOn = PlayerPrefs.GetInt( "BLIND_MODE", 0 ) > 0;

		BMSoundHelper.Play( "20_popupIn", false );
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "21_popupOut", false );
	}

	void OnToggleSFX()
	{
		BMSoundHelper.EnableSFX = sfx.IsOn;

		BMSoundHelper.Play( "18_button", false );
	}

	void OnToggleBGM()
	{
		BMSoundHelper.Play( "18_button", false );

		BMSoundHelper.EnableBGM = bgm.IsOn;

		// Only turning music on starts the track; this method makes no further call when music is
		// turned off.
		if ( BMSoundHelper.EnableBGM )
		{
			BMSoundHelper.PlayBGM( "1_bgm", 0, true, true );
		}
	}


	void OnToggleBlind()
	{
		BMSoundHelper.Play( "18_button", false );

		// Flips the stored value between 0 and 1 based on what was saved, not on the toggle's
		// IsOn.
		int iBlind = PlayerPrefs.GetInt( "BLIND_MODE", 0 );
		if ( iBlind > 0 ) // on .. turn it off
		{
			PlayerPrefs.SetInt( "BLIND_MODE", 0 );
			PlayerPrefs.Save();
		}
		else
		{
			PlayerPrefs.SetInt( "BLIND_MODE", 1 );
			PlayerPrefs.Save();
		}
	}

	void OnToggleNoti()
	{
		BMSoundHelper.Play( "18_button", false );

		int noti = PlayerPrefs.GetInt( "GET_NOTIFICATION", 0 );
		// A stored 1 means off. Switching to 0 turns notifications on and registers the alarms,
		// and switching to 1 unregisters them all.
		if ( noti > 0 )
		{
			PlayerPrefs.SetInt( "GET_NOTIFICATION", 0 );
			PlayerPrefs.Save();

			PushAlarm.Register();
		}
		else
		{
			PlayerPrefs.SetInt( "GET_NOTIFICATION", 1 );
			PlayerPrefs.Save();

			PushAlarm.UnregisterAll();
		}
	}

	void OnClick( tk2dUIItem item )
	{
		string name = item.gameObject.name;

		if ( name.Equals( "btnClose" ) )
		{
			Scene.ClosePopup( "SettingPopup" );
		}
		else if( name.Equals( "Tutorial" ) )
		{
			Scene.ShowPopup( "TutorialPopup", "full" );
		}
		else if( name.Equals( "Help" ) )
		{
			Scene.ShowPopup( "HowToPlayPopup" );
		}

		BMSoundHelper.Play( "18_button", false );
	}

	void OnEscape()
	{
		BMSoundHelper.Play( "21_popupOut", false );

		Scene.ClosePopup( "SettingPopup" );
	}
}
