/*
 * Plays the open and close sounds; quitting closes the popup with true, while the close button or
 * escape closes it with false.
 */
using PriveLio;
using UnityEngine;

public class ExitPopupHandler : MonoBehaviour, IPopupWnd
{	
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	
	public void DoDataExchange()
	{

	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("20_popupIn");
	}
	
	public void OnLeavePopup()
	{
		BMSoundHelper.Play("21_popupOut");
	}

	private void OnClickQuit()
	{
		BMSoundHelper.Play("18_button");
		Scene.ClosePopup("ExitPopup", true);
	}

	private void OnClickClose()
	{
		BMSoundHelper.Play("18_button");
		Scene.ClosePopup("ExitPopup", false);
	}

	private void OnEscape()
	{
		BMSoundHelper.Play("18_button");
		Scene.ClosePopup("ExitPopup", false);
	}
}
