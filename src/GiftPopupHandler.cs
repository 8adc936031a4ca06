/*
 * Any click or escape marks skin entry 15 as purchased, saves it and closes the popup with null.
 */
using PriveLio;
using UnityEngine;

public class GiftPopupHandler : MonoBehaviour, IPopupWnd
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
		// Every clicked item grants the skin, and it is saved before the popup closes.
		DataContainer<Data.Root>.Data.skinData[15].record.IsPurchased = true;
		DataContainer<Data.Root>.Data.skinData[15].SaveContext();
		Scene.ClosePopup("GiftPopup", null);
		
		BMSoundHelper.Play("18_button");
	}
	
	private void OnEscape()
	{
		DataContainer<Data.Root>.Data.skinData[15].record.IsPurchased = true;
		DataContainer<Data.Root>.Data.skinData[15].SaveContext();
		Scene.ClosePopup("GiftPopup", null);
		
		BMSoundHelper.Play("18_button");
	}
}
