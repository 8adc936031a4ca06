/*
 * Tweens the coin for one second to the target shifted 0.4 left at z -20, then hands it to
 * BMPool.Abandon.
 */
using UnityEngine;
using Holoville.HOTween;

public class MoveCoin : BMRecycler
{
// Move Coin
	public void MoveTo(Vector3 targetPos)
	{
		Vector3 pos = targetPos;
		pos.x = pos.x - 0.4f;
		pos.z = -20;
		
		TweenParms tp = new TweenParms()
			.Prop("position", pos)
			.Ease(EaseType.EaseOutSine)
			.OnComplete( ()=> {					
				BMPool.Abandon(gameObject);			
			});		
		HOTween.To(transform, 1.0f, tp);
	}
}
