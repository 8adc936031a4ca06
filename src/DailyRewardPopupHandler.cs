/*
 * Daily reward popup: the number of days since the date stored under PlayerPrefs "FIRST_REWARD"
 * picks which of seven day slots is today's. InitDays draws every slot as claimed or unclaimed
 * from GET_REWARD_<index> flags, then coAnimationReward saves today's flag and animates its gift
 * opening before showing OK. Closing credits (rewardDay + 1) * 100 coins after a count-up, except
 * when rewardDay is 1, which closes with true and credits nothing here.
 */
using PriveLio;
using BMCommon;
using System.Collections;
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;

public class DailyRewardPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	public GameObject btnOK;
	public GameObject[] days;
	/// <summary>
	/// days needs at least this many entries, because InitDays walks seven slots.
	/// </summary>
	private const int DAILY = 7;
	public MyCoin myCoin;
	
	int rewardDay;
	bool isGet;
	
	public void DoDataExchange()
	{
		
	}
	
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("20_popupIn");
		
		myCoin.UpdateMyCoin();
		PushAlarm.RewardRegister();
		
		// Both values are date-only strings, so dayGap.Days counts whole calendar days. A first
		// reward three days ago gives rewardDay 3, the fourth slot, worth 400 coins. FIRST_REWARD
		// must already hold a date that DateTime.Parse accepts, and rewardDay must be a valid
		// index into days.
		string firstReward = PlayerPrefs.GetString("FIRST_REWARD");
		string curDay = DateTime.Now.ToString("yyyy/MM/dd");
		TimeSpan dayGap = DateTime.Parse(curDay) - DateTime.Parse(firstReward);
		rewardDay = dayGap.Days;
		
		InitDays();
		StartCoroutine(coAnimationReward(rewardDay));
	}
	
	public void OnLeavePopup()
	{
		BMSoundHelper.Play("21_popupOut");
	}
	
	private void InitDays()
	{
		btnOK.SetActive(false);
		for(int i = 0; i < DAILY; ++i)
		{
			tk2dSprite icon = days[i].transform.Find("icon").GetComponent<tk2dSprite>();
			tk2dSprite gift = days[i].transform.Find("gift").GetComponent<tk2dSprite>();
			tk2dTextMesh txtDay = days[i].transform.Find("text").GetComponent<tk2dTextMesh>();
			GameObject check = days[i].transform.Find("check").gameObject;
			GameObject hover = days[i].transform.Find("hover").gameObject;
			GameObject coin = days[i].transform.Find("coin").gameObject;
			
			// already get
			if(PlayerPrefs.GetInt("GET_REWARD_" + i, 0) > 0)
			{
				icon.gameObject.SetActive(true);
				gift.gameObject.SetActive(false);
				
				txtDay.color = new Color(124/255f, 139/255f, 194/255f, 255/255f);
				txtDay.text = "Day " + (i + 1);
				check.SetActive(true);
				hover.SetActive(true);
				coin.SetActive(true);
			}
			// new reward
			else
			{
				gift.SetSprite("gift");
				icon.gameObject.SetActive(false);
				gift.gameObject.SetActive(true);
				
				txtDay.color = new Color(255/255f, 255/255f, 255/255f, 255/255f);
				txtDay.text = "Day " + (i + 1);
				check.SetActive(false);
				hover.SetActive(false);
				coin.SetActive(false);
			}
		}
	}
	
	private IEnumerator coAnimationReward(int _reward)
	{
		// The claim is saved before any animation, so leaving early still records it.
		PlayerPrefs.SetInt("GET_REWARD_" + _reward, 1);
		PlayerPrefs.Save();
		tk2dSprite icon = days[_reward].transform.Find("icon").GetComponent<tk2dSprite>();
		tk2dSprite gift = days[_reward].transform.Find("gift").GetComponent<tk2dSprite>();
		tk2dTextMesh txtDay = days[_reward].transform.Find("text").GetComponent<tk2dTextMesh>();
		GameObject check = days[_reward].transform.Find("check").gameObject;
		GameObject hover = days[_reward].transform.Find("hover").gameObject;
		GameObject coin = days[_reward].transform.Find("coin").gameObject;
		
		yield return new WaitForSeconds(1f);
		
		BMSoundHelper.Play("22_reward");
		
		txtDay.color = new Color(243/255f, 197/255f, 16/255f, 255/255f);
		txtDay.text = "Today";
		
		EaseType ease = EaseType.EaseInOutCubic;
		
		TweenParms param = new TweenParms().Prop( "localScale", new PlugVector3X( 1.1f, ease ) );
		HOTween.To(gift.transform, 0.3f, param);
		
		yield return new WaitForSeconds(0.1f);
		
		TweenParms param2 = new TweenParms().Prop( "localScale", new PlugVector3Y( 0.8f, ease ) );
		param2.OnComplete(()=> { 
			HOTween.To(gift.transform, 0.3f, "localScale", Vector3.one);
		});
		HOTween.To(gift.transform, 0.3f, param2);
		
		yield return new WaitForSeconds(0.7f);
		
		gift.gameObject.FadeOut(0.5f);
		
		gift.SetSprite("gift_open");
		gift.gameObject.FadeIn(0.5f);
		
		yield return new WaitForSeconds(0.4f);
		
		gift.gameObject.FadeOut(0.5f);
		
		icon.transform.localScale = Vector3.zero;
		icon.gameObject.SetActive(true);
		icon.gameObject.Popup(0.5f);
		
		yield return new WaitForSeconds(0.2f);
		
		coin.transform.localScale = Vector3.zero;
		coin.gameObject.SetActive(true);
		coin.gameObject.Popup(0.5f);
		
		yield return new WaitForSeconds(0.2f);
		
		check.FadeIn(0.5f);
		hover.SetActive(true);
		
		yield return new WaitForSeconds(0.2f);
		
		// OK appears only after the full animation, so the reward cannot be collected
		// mid-animation.
		btnOK.SetActive(true);
	}
	
	void ClosePopup()
	{
		// isGet stops a second click from crediting the coins twice.
		if(isGet) return;
		
		isGet = true;
		// Count-up target is the current balance plus the reward; the wallet is credited and saved
		// only in the completion callback, just before the popup closes.
		int gainCoin = (rewardDay + 1) * 100 + Wallet.GetItemCount("coin");
		myCoin.GetComponentInChildren<CountAnimation>().Do(gainCoin, 1f, false, false, true, "F0", ()=> {
			Wallet.Gain("coin", (rewardDay + 1) * 100);
			Wallet.Save();
			Scene.ClosePopup("DailyRewardPopup", false);
		});
	}
	
	private void OnClick(tk2dUIItem item)
	{
		// On day index 1 the popup closes with true and no coins are added by this class.
		if(rewardDay == 1)
		{
			Scene.ClosePopup("DailyRewardPopup", true);
		} else {
			ClosePopup();
		}
		BMSoundHelper.Play("18_button");
	}
	
	void OnEscape()
	{
		BMSoundHelper.Play("18_button");
		
		if(rewardDay == 1)
		{
			Scene.ClosePopup("DailyRewardPopup", true);
		} else {
			ClosePopup();
		}
	}
}
