using UnityEngine;
using BMCommon;

namespace Global
{
	/// <summary>
	/// The booster gauge under the board; a full gauge pops a coin.
	/// </summary>
	public class BoosterGauge : MonoBehaviour
	{
		public tk2dSlicedSprite gauge;
		public GameObject coin;

		public void UpdateBooster(float fill)
		{
			gauge.dimensions = new Vector2(fill, gauge.dimensions.y);
		}

		public void ShowCoinAnimation()
		{
			coin.Popup(0.5f);
		}
	}
}
