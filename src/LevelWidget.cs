/*
 * Sets up a pooled level-select button from a LevelData record: it shows the 1-based level number,
 * picks the ring sprite, crown and lit stars from the record, and enables tapping only for the
 * current or cleared levels. Tapping stores the level as current and loads the play scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Data;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;

public class LevelWidget : BMRecycler
{
	public tk2dTextMesh		txtLevel;
	public tk2dSprite 		circle;
	public GameObject		circle_cur;
	public GameObject 		crown;
	public GameObject[]		stars;

	private LevelData 		currentLevel;

	public void SetLevelInfo( LevelData _level )
	{
		Debugger.Assert( _level != null, "LevelWidget.SetLevelInfo :: _level is null." );

		currentLevel = _level;
		// index is 0-based, so index 0 displays as "1".
		txtLevel.text = string.Format( "{0}", _level.index + 1 );
		SetInit();
	}

	void SetInit()
	{
		// The collider is disabled first each time, so a recycled widget never keeps tap state
		// from its previous level.
		GetComponent<BoxCollider>().enabled = false;
		crown.SetActive( false );

		if ( currentLevel.record.IsOpened && !currentLevel.record.Cleared )
		{
			circle_cur.SetActive( true );
			circle.gameObject.SetActive( false );

			GetComponent<BoxCollider>().enabled = true;
		}
		else
		{
			circle_cur.SetActive( false );
			circle.gameObject.SetActive( true );
		}

		if ( currentLevel.record.Cleared )
		{
			if ( currentLevel.record.IsPerfect )
			{
				crown.SetActive( true );
				circle.SetSprite( "circle_gold" );
			}
			else
			{
				circle.SetSprite( "circle_clear" );
			}

			GetComponent<BoxCollider>().enabled = true;

			for ( int i = 0; i < stars.Length; i++ )
			{
				// Grade sets how many star slots are lit: with Grade 2 and three slots, slots 0
				// and 1 are lit and slot 2 is cleared.
				if ( i < currentLevel.record.Grade )
				{
					stars[ i ].transform.Find( "star" ).gameObject.SetActive( true );
				}
				else
				{
					stars[ i ].transform.Find( "star" ).gameObject.SetActive( false );
				}
			}
		}
		else
		{
			circle.SetSprite( "circle_disabled" );
			for ( int i = 0; i < stars.Length; i++ )
			{
				stars[ i ].transform.Find( "star" ).gameObject.SetActive( false );
			}
		}
	}

	void OnClickLevel( tk2dUIItem item )
	{
		GameData.SetCurrentLevel( currentLevel );
		Scene.ChangeTo( "PlayScene" );

		BMSoundHelper.Play( "18_button", false );
	}
}
