/*
 * Plays the open and close sounds; the item named "button" closes with true, while "btnClose" or
 * escape closes with false.
 */
using PriveLio;
using UnityEngine;

public class EndlessModePopupHandler : MonoBehaviour, IPopupWnd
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
	
	private void OnClick(tk2dUIItem item)
	{
		string name = item.gameObject.name;
		BMSoundHelper.Play("18_button");
		// Other item names only play the button sound.
		if(name.Equals("button"))
		{
			Scene.ClosePopup("EndlessModePopup", true);
		}
		else if(name.Equals("btnClose"))
		{
			Scene.ClosePopup("EndlessModePopup", false);
		}
	}
	
	private void OnEscape()
	{
		BMSoundHelper.Play("18_button");
		Scene.ClosePopup("EndlessModePopup", false);
	}
}
