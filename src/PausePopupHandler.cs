/*
 * Pause dialog: labels its exit button for the current mode and handles resume, settings, close
 * and exit. Exit loads the level-select scene in level mode, or the main scene otherwise, and then
 * closes the popup.
 */
using PriveLio;
using UnityEngine;

public class PausePopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public GameObject exitBtn;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup( object param )
	{
		BMSoundHelper.Play( "20_popupIn", false );

		// The label and icon match where exit leads in OnClick: the level list in level mode, the
		// main scene otherwise.
		if ( GameData.IsLevelMode() )
		{
			tk2dTextMesh txt = exitBtn.transform.Find( "text" ).GetComponent<tk2dTextMesh>();
			txt.text = "Levels";

			tk2dSprite icon = exitBtn.transform.Find( "icon" ).GetComponent<tk2dSprite>();
			icon.SetSprite( "icon_levels" );
		}
		else
		{
			tk2dTextMesh txt = exitBtn.transform.Find( "text" ).GetComponent<tk2dTextMesh>();
			txt.text = "Main";

			tk2dSprite icon = exitBtn.transform.Find( "icon" ).GetComponent<tk2dSprite>();
			icon.SetSprite( "icon_main" );
		}

	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "21_popupOut", false );
	}

	void OnClick( tk2dUIItem item )
	{
		string name = item.gameObject.name;

		if ( name.Equals( "btnLevels" ) )
		{
			// To Root Scene
			if ( GameData.IsLevelMode() )
			{
				Scene.ChangeTo( "LevelScene" );
			}
			else
			{
				Scene.ChangeTo( "MainScene" );
			}

			// Exit passes true as the second argument, whereas resume, close and escape pass
			// false.
			Scene.ClosePopup( "PausePopup", true );
		}
		else if ( name.Equals( "btnResume" ) )
		{
			Scene.ClosePopup( "PausePopup", false );
		}
		else if ( name.Equals( "btnSetting" ) )
		{
			// Settings open as another popup without closing the pause popup.
			Scene.ShowPopup( "SettingPopup" );
		}
		else if ( name.Equals( "btnClose" ) )
		{
			Scene.ClosePopup( "PausePopup", false );
		}

		BMSoundHelper.Play( "18_button", false );
	}

	void OnEscape()
	{
		BMSoundHelper.Play( "21_popupOut", false );

		Scene.ClosePopup( "PausePopup", false );
	}
	
}
