/*
 * On entry it refreshes the coin display, counts up GM.Score into the timer label and resets the
 * stop and hint counters; buttons and escape close it with a CLEAR_RESULT.
 */
using PriveLio;
using UnityEngine;

public class FailPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	public tk2dTextMesh timer;
	public MyCoin myCoin;

	public void DoDataExchange()
	{

	}

	public void OnEnterPopup(object param)
	{
		myCoin.UpdateMyCoin();
		UpdateText();
		// Counters are reset as in the clear popup, so the next round starts from zero.
		GameData.StopUseCount = 0;
		GameData.HintUseCount = 0;
		BMSoundHelper.Play("20_popupIn");
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("21_popupOut");
	}

	private void UpdateText()
	{
		int score = GameData.GM.Score;
		timer.GetComponent<CountAnimation>().Do(score, 1f, true, true, false, "F0", null);
		timer.text = score.ToString();
	}

	private void OnClick(tk2dUIItem item)
	{
		string name = item.gameObject.name;

		// Unknown names do not close the popup but still play the button sound.
		if(name.Equals("retryButton"))
		{
			Scene.ClosePopup("FailPopup", CLEAR_RESULT.RETRY);
		}
		else if(name.Equals("closeButton"))
		{
			Scene.ClosePopup("FailPopup", CLEAR_RESULT.LEVELSCENE);
		}
		BMSoundHelper.Play("18_button");
	}

	private void OnEscape()
	{
		// Escape chooses level select or main scene by mode and plays the popup-out sound instead
		// of the button sound.
		BMSoundHelper.Play("21_popupOut");
		if(GameData.IsLevelMode() == true)
		{
					Scene.ClosePopup("FailPopup", CLEAR_RESULT.LEVELSCENE);
		}
		else
		{
					Scene.ClosePopup("FailPopup", CLEAR_RESULT.MAINSCENE);
		}
	}
}
