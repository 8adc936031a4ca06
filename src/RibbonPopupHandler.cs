/*
 * Shows a level or speed banner with one tile per colour in play. It slides the banner in, holds
 * it, slides it out and then closes itself. Tiles come from a pool and are given back when the
 * popup leaves.
 */
using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using PriveLio;
using Data;

public class RibbonPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;

	public Transform		form;
	public Transform 		content;
	public tk2dTextMesh		level;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup( object param )
	{
		if ( GameData.IsLevelMode() )
		{
			level.text = string.Format( "Level {0}", GameData.CurrentLevel.index + 1 );
		}
		else
		{
			int speed = GameData.InfiniteLevel + 1;
			// Speed is InfiniteLevel + 1 capped at 30, so InfiniteLevel 40 shows "Speed 30".
			if( speed > 30 ) speed = 30;
			level.text = string.Format( "Speed {0}", speed );
		}

		SetMissionTile();
		AnimationPopup();
	}
	
	public void OnLeavePopup()
	{
		for ( int i=0; i<content.childCount; i++ )
		{
			BMPool.Abandon( content.GetChild( i ).gameObject );
		}
	}

	void SetMissionTile()
	{
		float delta = 1.3f;
		float count = 0;
		for ( int i=1; i<GameData.GM.ColorCount+1; i++ )
		{
			ColorTile tile = BMPool.GetItem<ColorTile>( "ColorTile", content );
			tile.SetColor( i );
			tile.transform.localPosition = new Vector3( delta * ( i - 1 ), 0, 0 );
			count = i;
		}

		// Tiles sit 1.3 apart starting at x 0, and the row moves left 0.7 for each colour beyond
		// four: 6 colours give x = -1.8 - 2 * 0.7 = -3.2.
		float pos = -1.8f;
		count -= 4;

		content.localPosition = new Vector3( pos - count * 0.7f, -1f, -0.5f );
	}

	void AnimationPopup()
	{
		form.localPosition = new Vector3( 0, 15.0f, 0 );

		// The timeline is a 0.3s wait, a 0.5s slide from y 15 to 0, a 1.5s hold and a 0.5s slide
		// to y -15. The popup closes on completion, about 2.8s in.
		Sequence s = new Sequence( new SequenceParms().OnComplete( ( )=>{ 
			Scene.ClosePopup( "RibbonPopup" );
		}));
		s.AppendInterval( 0.3f );
		s.Append( HOTween.To( form, 0.5f, new TweenParms().Prop( "localPosition", Vector3.zero ).Ease( EaseType.EaseOutBack ))); 

		s.AppendInterval( 1.5f );
		s.Append( HOTween.To( form, 0.5f, new TweenParms().Prop( "localPosition", new Vector3( 0, -15.0f, 0 ) ).Ease( EaseType.EaseOutBack ))); 

		s.Play(); 
	}
}
