using UnityEngine;
using Holoville.HOTween;

namespace Global
{
	/// <summary>
	/// Pooled "+N" label that rises from a match and goes back to the pool.
	/// </summary>
	public class BlockPoint : BMRecycler
	{
		public tk2dTextMesh text;

		public void ShowPoint(int point)
		{
			text.text = string.Format("+{0}", point);
			Vector3 pos = transform.localPosition;
			pos.y += 1.0f;
			HOTween.To(transform, 0.6f, new TweenParms().Prop("localPosition", pos).OnComplete(() => BMPool.Abandon(gameObject)));
		}
	}
}
