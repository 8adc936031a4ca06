using UnityEngine;
using Holoville.HOTween;

namespace Global
{
	/// <summary>
	/// The band shown across the board: "perfect", "complete" or "speed"; it pops in, holds, then
	/// calls back.
	/// </summary>
	public class Band : MonoBehaviour
	{
		public tk2dTextMesh text;

		public void Do(string name, System.Action callback)
		{
			if (name.Equals("perfect"))
				text.text = "Perfect!";
			else if (name.Equals("complete"))
				text.text = "Complete!";
			else
				text.text = "Speed Up!";

			BMSoundHelper.Play("19_band");

			Sequence s = new Sequence(new SequenceParms().OnComplete(() => {
				if (callback != null)
					callback();
			}));
			s.Append(HOTween.From(transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutBack)));
			s.AppendInterval(1.2f);
			s.Play();
		}
	}
}
