/*
 * Runs a tutorial inside a popup. On open it makes its TutorialManager the game's current manager,
 * sets the congratulation form's layout by type and starts the tutorial. When the manager reports
 * the end, the form animates in; a click grants a one-time 200-coin reward for the "rule" or
 * "bonus" tutorial, hides the form and closes the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Data;
using PriveLio;
using PriveLio.Diagnostics;

public class TutorialPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public TutorialManager 		manager;
	public GameObject 			congrateForm;

	private string				type;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup( object param )
	{
		Debugger.Assert( param != null, "TutorialPopupHandler.OnEnterPopup :: param is null." );

		type = (string)param;

		// Code that reads GameData.GM now drives the tutorial board; on leave, the play scene is
		// sent "SetGameData".
		GameData.GM = manager;

		// "full" hides the reward and line and lowers the content; any other type shows them.
		if ( type.Equals( "full" ) )
		{
			congrateForm.transform.Find( "content" ).localPosition = new Vector3( 0, -2.04f, 0 );
			congrateForm.transform.Find( "line" ).gameObject.SetActive( false );
			congrateForm.transform.Find( "reward" ).gameObject.SetActive( false );
		}
		else
		{
			congrateForm.transform.Find( "content" ).localPosition = new Vector3( 0, -1.18f, 0 );
			congrateForm.transform.Find( "line" ).gameObject.SetActive( true );
			congrateForm.transform.Find( "reward" ).gameObject.SetActive( true );
		}

		// The handler is added here and removed in OnLeavePopup, so each opening adds one handler.
		manager.OnFinishTutorial += OnFinishTutorial;
		manager.StartTutorial( type );
	}
	
	public void OnLeavePopup()
	{
		Scene.SendMessage<PlaySceneHandler>( "SetGameData" );

		manager.OnFinishTutorial -= OnFinishTutorial;
	}

	void OnFinishTutorial()
	{
		StartCoroutine( coShowCongrateForm() );
	}

	IEnumerator coShowCongrateForm()
	{
		// Waits one second after the finish before the tiles are abandoned and the form appears.
		yield return new WaitForSeconds( 1f );

		manager.AbandonTiles();

		BMSoundHelper.Play( "17_congrats" );

		congrateForm.SetActive( true );

		IAnimationHandler ah = congrateForm.GetComponent( typeof( IAnimationHandler ) ) as IAnimationHandler;
		if ( ah != null )
		{
			yield return TaskManager.StartCoroutine( ah.CoShowAnimation() );
		}
	}

	IEnumerator coHideCongrateForm()
	{
		IAnimationHandler ah = congrateForm.GetComponent( typeof( IAnimationHandler ) ) as IAnimationHandler;
		if ( ah != null )
		{
			yield return TaskManager.StartCoroutine( ah.CoHideAnimation() );
		}

		congrateForm.SetActive( false );

		Scene.ClosePopup( "TutorialPopup" );
	}

	void OnClick( tk2dUIItem item )
	{
		if ( type.Equals( "rule" ) )
		{
			// The saved flag makes the reward one-time for each tutorial type, so reopening it
			// later grants nothing.
			if ( !DataContainer<Root>.Data.gameData.record.isClearTutorialRule )
			{
				Wallet.Gain( "coin", 200 );
				Wallet.Save();

				DataContainer<Root>.Data.gameData.record.isClearTutorialRule = true;
				DataContainer<Root>.Data.gameData.SaveContext();
			}
		}
		else if ( type.Equals( "bonus" ) )
		{
			if ( !DataContainer<Root>.Data.gameData.record.isClearTutorialBonus )
			{
				Wallet.Gain( "coin", 200 );
				Wallet.Save();

				DataContainer<Root>.Data.gameData.record.isClearTutorialBonus = true;
				DataContainer<Root>.Data.gameData.SaveContext();
			}
		}

		StartCoroutine( coHideCongrateForm() );

		BMSoundHelper.Play( "18_button", false );
	}
}
