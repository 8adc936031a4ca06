/*
 * Shows the end-of-round result popup: OnEnterPopup reads a ClearInfo, resets the layout through
 * Init for level mode or endless mode, then fills the count-up texts and animates stars or a
 * crown. In level mode a progress bar grows by the grade just earned, and when it reaches its cap
 * a gift box opens and grants 100 coins. isShowingAni blocks clicks and escape until the animation
 * path clears it, and isClick lets only one close start. coClosePopup then credits the booster
 * bonus and reward coins and closes the popup with a CLEAR_RESULT.
 */
using System.Collections;
using PriveLio;
using PriveLio.Diagnostics;
using BMCommon;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

public class ClearPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	public Transform board;
	public tk2dTextMesh title, txtBest, timeOrScore, txtScore, txtCoin, bonus;
	public tk2dSlicedSprite bar;
	public tk2dSprite giftBox;
	public ParticleSystem particle;
	public GameObject progress, giftCoin, giftText, starParent, crown, titleCrown, nextBtn, replayBtn, retryBtn;
	public GameObject[] stars;
	public MyCoin myCoin;
	
	/// <summary>
	/// Round values copied from ClearInfo on entry; in level mode coin is replaced by grade * 10.
	/// </summary>
	ClearInfo info;
	int time;
	int score;
	int coin;
	int grade;
	private string[] sentences = new string[] { "Awesome!", "Well Done!", "Amazing!", "Fantastic!", "Good Job!", "Excellent!" };
	/// <summary>
	/// Set by the first accepted click or escape so coClosePopup cannot start twice; reset on each
	/// entry.
	/// </summary>
	bool isClick;
	/// <summary>
	/// True while reward animations run; OnClick and OnEscape ignore input until it is false.
	/// </summary>
	bool isShowingAni;
	/// <summary>
	/// Counts star sounds already played so each coPlayStarSound picks the next of three clips;
	/// SetStar resets it.
	/// </summary>
	int starSoundCount;
	
	public void DoDataExchange()
	{

	}

	public void OnEnterPopup(object param)
	{
		Debugger.Assert(param != null, "ClearPopup.OnEnterPopup : param is null.");
		// Init must run before the values are read, because it undoes positions, sprites and
		// visibility left by the previous showing.
		Init();
		
		isShowingAni = true;
		info = (ClearInfo)param;
		time = info.ClearTime;
		score = info.Score;
		coin = info.RewardCoin;
		grade = info.Grade;
		
		if (GameData.IsLevelMode()) {
			// Total grade over all levels, with the current level's grade read from
			// GameData.CurrentLevel instead of the array, minus NewUpGrade, so the bar starts from
			// its value before this clear.
			int sum = 0;
			for (int i = 0; i < DataContainer<Data.Root>.Data.levelData.Length; i++) {
				if (i == GameData.CurrentLevel.index) { continue; }
				sum += DataContainer<Data.Root>.Data.levelData[i].record.Grade;
			}
			sum += GameData.CurrentLevel.record.Grade;
			sum -= GameData.NewUpGrade;

			// Level mode ignores info.RewardCoin; grade 3 gives 30 coins.
			coin = grade * 10;

			if (info.isPerfect) {
				titleCrown.SetActive(true);
				title.text = "Perfect!";
				title.transform.localPosition = new Vector3(0.6f, 5.8f, 0);
			} else {
				title.text = sentences[UnityEngine.Random.Range(0, sentences.Length)];
			}

			// Each grade point is 20 units of bar width, wrapping every 20 points, plus a 50 base:
			// sum 27 gives 7 * 20 + 50 = 190. Before wrapping, the widest is 19 * 20 + 50 = 430,
			// under the 450 cap in coProgressGift.
			float gap = 20;
			float len = (sum % 20) * gap;
			len += 50;
			bar.dimensions = new Vector3(len, 70);
			StartCoroutine(coClearAnimate());
			UpdateText();
		} else {
			// Endless mode has no gift path, so input is allowed at once.
			isShowingAni = false;
			// The check uses >=, so tying the stored best also counts as a new best and plays the
			// crown animation.
			if (score >= DataContainer<Data.Root>.Data.gameData.record.infBestScore) {
				title.text = "New Best!";
				StartCoroutine(coClearAnimate());
			} else {
				title.text = sentences[UnityEngine.Random.Range(0, sentences.Length)];
			}
			UpdateText();
		}
		isClick = false;
		// Stop and hint counters restart for the next round whichever way the popup closes.
		GameData.StopUseCount = 0;
		GameData.HintUseCount = 0;
		BMSoundHelper.Play("20_popupIn");
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("21_popupOut");
	}

	private void Init()
	{
        myCoin.UpdateMyCoin();
		
		titleCrown.SetActive(false);
		title.transform.localPosition = new Vector3(0, 5.8f, 0);
		// coAnimationBox slides the board down, so it is put back here.
		board.localPosition = Vector3.zero;
		// set star
		if(GameData.IsLevelMode() == true)
		{
			starParent.SetActive(true);
			crown.SetActive(false);
			
			txtScore.gameObject.SetActive(false);
			txtBest.gameObject.SetActive(false);

			nextBtn.SetActive(true);
			replayBtn.SetActive(true);
			retryBtn.SetActive(false);
			
			progress.SetActive(true);
			giftCoin.SetActive(false);
			giftText.SetActive(false);
			
			// coAnimationBox switches the sprite to the open box and moves giftCoin and giftText;
			// these lines restore their start state.
			giftBox.SetSprite("gift");
			
			giftCoin.transform.localPosition = new Vector3(4.1f, 0.1f, -0.7f);
			giftText.transform.localPosition = new Vector3(5.0f, 0.7f, 0);
			
			txtCoin.gameObject.transform.localPosition = new Vector3(0.73f, -2.87f, 0);
			bonus.gameObject.transform.localPosition = new Vector3(1.12f, -2.892f, 0);
			
			// Stars start hidden so that SetStar can reveal them one by one.
			for(int i = 0; i < stars.Length; ++i)
			{
				stars[i].transform.Find("star").gameObject.SetActive(false);
			}
		}
		else
		{
			starParent.SetActive(false);
			crown.SetActive(true);

			txtScore.gameObject.SetActive(false);
			txtBest.gameObject.SetActive(true);

			nextBtn.SetActive(false);
			replayBtn.SetActive(false);
			retryBtn.SetActive(true);
		
			progress.SetActive(false);
			
			txtBest.gameObject.transform.localPosition = new Vector3(-0.22f, -2.87f, 0);
			txtCoin.gameObject.transform.localPosition = new Vector3(2.73f, -2.87f, 0);
			bonus.gameObject.transform.localPosition = new Vector3(2.95f, -2.892f, 0);
			
			// Hidden so that SetCrown can pop it in.
			crown.transform.Find("icon").gameObject.SetActive(false);
		}
	}

	private IEnumerator coClearAnimate() {

		// Short pause after the popup opens before the star or crown animation starts.
		yield return new WaitForSeconds(0.3f);
		if(GameData.IsLevelMode() == true)
		{
			SetStar();
		}
		else
		{
			SetCrown();
		}
	}

	private void SetCrown() {
		var s = new Sequence();
		// The callback runs at the start of the sequence, showing the icon before its scale tween
		// grows it from zero.
		s.AppendCallback(()=> {
			crown.transform.Find("icon").gameObject.SetActive(true);
		});
		float gap = 0.3f;
		GameObject go = crown.transform.Find("icon").gameObject;
		s.Insert(gap, HOTween.From(go.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutBack, 5, 0.1f).Delay(gap - 0.1f)));
		s.Play();
		// Cleared at once, without waiting for the tween to finish.
		isShowingAni = false;
	}
	private void SetStar()
	{
		var s = new Sequence();
		// Activates the first grade stars together; each star's From tween keeps it at zero scale
		// until its own turn. grade must not exceed stars.Length.
		s.AppendCallback(()=> {
			for(int i = 0; i < grade; ++i)
			{
				stars[i].transform.Find("star").gameObject.SetActive(true);
			}
		});
		starSoundCount = 0;
		for(int i = 0; i < grade; ++i)
		{
			// Stars are staggered 0.3 s apart, so grade 3 gives offsets 0, 0.3 and 0.6. The sound
			// coroutine gets the same offset so each clip matches its star.
			var gap = i * 0.3f;
			GameObject go = stars[i].transform.Find("star").gameObject;
			s.Insert(gap, HOTween.From(go.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutBack, 5, 0.1f).Delay(gap - 0.1f)));
			StartCoroutine(coPlayStarSound(gap));
		}
		s.Play();
	
		// Runs alongside the star sequence; it waits 1 s before growing the bar.
		StartCoroutine(coProgressGift());
	}

	private IEnumerator coProgressGift()
	{
		yield return new WaitForSeconds(1f);
		
		float gap = 20;
		// NewUpGrade 3 adds 60 units. Bar 190 grows to 250 with no gift, while bar 430 plus 40
		// reaches 470, is clamped to 450 and opens the gift.
		float plus = gap * GameData.NewUpGrade;
		
		var len = bar.dimensions.x + plus;
		if(len >= 450)
		{
			len = 450;
			// On this path isShowingAni stays true until coAnimationBox finishes and credits the
			// coins.
			StartCoroutine(coAnimationBox());
		}
		else
		{
			isShowingAni = false;
		}

		// The bar tween and particles run only when the grade went up.
		if(plus > 0)
		{
			HOTween.To(bar, 1, new TweenParms().Prop("dimensions", new Vector2(len, bar.dimensions.y)).Ease(EaseType.Linear));
			particle.Play();
		}
	}
	
	private IEnumerator coAnimationBox()
	{
		// Moves the board down to make room for the box animation; Init moves it back.
		HOTween.To(board.transform, 1, new TweenParms().Prop("localPosition", new Vector3(0, -1.0f, 0)).Ease(EaseType.Linear));
		
		yield return new WaitForSeconds(1.5f);
		
		EaseType ease = EaseType.EaseInOutCubic;
		
		// Squash and stretch: widen X, then shrink Y 0.1 s later, then restore the scale to one on
		// completion.
		TweenParms param = new TweenParms().Prop("localScale", new PlugVector3X(1.1f, ease));
		HOTween.To(giftBox.transform, 0.3f, param);
		
		yield return new WaitForSeconds(0.1f);
		
		TweenParms param2 = new TweenParms().Prop("localScale", new PlugVector3Y(0.8f, ease));
		param2.OnComplete(()=> { 
			HOTween.To(giftBox.transform, 0.3f, "localScale", Vector3.one);
		});
		HOTween.To(giftBox.transform, 0.3f, param2);
		
		yield return new WaitForSeconds(0.7f);
		
		// Fades out, swaps to the open sprite and fades back in.
		giftBox.gameObject.FadeOut(0.5f);
		
		giftBox.SetSprite("gift_open");
		giftBox.gameObject.FadeIn(0.5f);
		
		BMSoundHelper.Play("22_reward");
		
		yield return new WaitForSeconds(0.4f);
		
		giftCoin.transform.localScale = Vector3.zero;
		giftCoin.SetActive(true);
		
		Vector3 origin = giftCoin.transform.localPosition;
		Vector3 pos1 = new Vector3(origin.x + 0.5f, origin.y+1, origin.z);
		Vector3 pos2 = new Vector3(origin.x+1, origin.y+0.5f, origin.z);
		// The coin arcs along a curved three-point path while it scales up from zero.
		TweenParms parms = new TweenParms().Prop("localPosition", new PlugVector3Path(new Vector3[]{origin, pos1, pos2}, false, PathType.Curved)).Ease(EaseType.EaseOutCubic);
				
		HOTween.To(giftCoin.transform, 0.8f, parms);
		
		parms = new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear);
		HOTween.To(giftCoin.transform, 0.5f, parms);

		yield return new WaitForSeconds(0.2f);
		
		// Uses world position because the coin moves toward the wallet display, which lies outside
		// this coin's local space. The 1.2 s delay lets the arc finish first.
		Vector3 destPos = myCoin.transform.position;
		destPos.x -= 0.2f;
		parms = new TweenParms().Prop("position", destPos).Ease(EaseType.EaseOutSine).Delay(1.2f);
		HOTween.To(giftCoin.transform, 0.5f, parms);
		
		yield return new WaitForSeconds(0.3f);
		giftText.transform.localScale = Vector3.zero;
		giftText.SetActive(true);
		
		Vector3 pos = new Vector3(giftText.transform.localPosition.x, giftText.transform.localPosition.y + 0.8f, giftText.transform.localPosition.z);
		parms = new TweenParms().Prop("localPosition", pos).Ease(EaseType.Linear);
		HOTween.To(giftText.transform, 0.3f, parms);
				
		parms = new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear).OnComplete(()=>{

		});
		HOTween.To(giftText.transform, 0.3f, parms);
		
		yield return new WaitForSeconds(1.5f);
		// The display and the saved wallet both receive the 100-coin gift before input is
		// released.
		myCoin.AnimateCoin(100);
		giftCoin.SetActive(false);
		Wallet.Gain("coin", 100);
		Wallet.Save();
		isShowingAni = false;
	}
	
	private IEnumerator coPlayStarSound(float _delay)
	{
		// The 0.1 s cut matches the Delay(gap - 0.1f) on each star tween, so each clip sounds as
		// its star pops. The first star's gap of 0 stays 0.
		if(_delay > 0) _delay -= 0.1f;
		yield return new WaitForSeconds(_delay);
		if(starSoundCount == 0)
		{
			BMSoundHelper.Play("14_star1");
		}
		else if(starSoundCount == 1)
		{
			BMSoundHelper.Play("15_star2");
		}
		else if(starSoundCount == 2)
		{
			BMSoundHelper.Play("16_star3");
		}
		
		// Only three clips exist, so a fourth or later star plays no sound.
		starSoundCount++;
	}


	private void UpdateText()
	{
		// The count-up starts first and the text is then set to the final value, so the label is
		// correct even before the animation catches up.
		txtCoin.GetComponent<CountAnimation>().Do(coin, 1.3f, false, true, false, "F0", null);
		txtCoin.text = coin.ToString();
		// Booster bonus shown as 10 coins per booster.
		bonus.text = string.Format("+{0}", GameData.GM.BoosterCount * 10);
		
		if(GameData.IsLevelMode() == true)
		{
			timeOrScore.GetComponent<CountAnimation>().Do(time, 1f, true, true, false, "F0", null);
			timeOrScore.text = time.ToString();
		}
		else 
		{
			timeOrScore.GetComponent<CountAnimation>().Do(score, 1f, false, true, false, "F0", null);
			timeOrScore.text = score.ToString();
			
			var bestScore = DataContainer<Data.Root>.Data.gameData.record.infBestScore;
			// The best label shows the larger of this score and the stored best; a stored best of
			// 0 shows the score.
			if(bestScore == 0)
			{
				txtBest.text = string.Format("{0}", score);
			}
			else
			{
				if(score > bestScore)
				{
					txtBest.text = string.Format("{0}", score);
				}
				else
				{
					txtBest.text = string.Format("{0}", bestScore);
				}
			}
		}
	}

	IEnumerator coClosePopup(CLEAR_RESULT param)
	{
		// A pooled coin flies from the coin icon by txtCoin to the wallet display.
		var goCoin = BMPool.GetItem<MoveCoin>("MoveCoin");
		goCoin.transform.position = txtCoin.transform.Find("coin").position;
		goCoin.MoveTo(myCoin.transform.position);

		// Two boosters and grade 3 give 20 + 30 = 50 coins.
		int getCoin = GameData.GM.BoosterCount * 10 + coin;
		
		yield return new WaitForSeconds(0.7f);
		
		myCoin.AnimateCoin(getCoin);
		
		yield return new WaitForSeconds(1.0f);
		
		// The wallet is credited only after the display animation, 1.7 s after the close starts,
		// and is saved before the popup closes.
		Wallet.Gain("coin", GameData.GM.BoosterCount * 10);
		Wallet.Gain("coin", coin);
		

		Wallet.Save();
		
		Scene.ClosePopup("ClearPopup", param);
	}

	void OnClick(tk2dUIItem item)
	{
		string name = item.gameObject.name;
		if(isShowingAni) return;
		if(isClick) return;

		isClick = true;
		// Unknown button names fall back to NEXTLEVEL.
		CLEAR_RESULT param = CLEAR_RESULT.NEXTLEVEL;
		if(name.Equals("nextButton"))
		{
			param = CLEAR_RESULT.NEXTLEVEL;
		}
		else if(name.Equals("replayButton"))
		{
			param = CLEAR_RESULT.RETRY;
		}
		else if(name.Equals("closeButton"))
		{
			// Close returns to the level select in level mode and to the main scene otherwise.
			if(GameData.IsLevelMode() == true) param = CLEAR_RESULT.LEVELSCENE;
			else param = CLEAR_RESULT.MAINSCENE;
		}
		else if(name.Equals("retryButton"))
		{
			param = CLEAR_RESULT.RETRY;
		}
		StartCoroutine(coClosePopup(param));

		BMSoundHelper.Play("18_button");
	}

	void OnEscape()
	{
		if(isShowingAni) return;
		if(isClick) return;

		isClick = true;
		BMSoundHelper.Play("18_button");
		if(GameData.IsLevelMode() == true) StartCoroutine(coClosePopup(CLEAR_RESULT.LEVELSCENE));
		else StartCoroutine(coClosePopup(CLEAR_RESULT.MAINSCENE));
	}
}
