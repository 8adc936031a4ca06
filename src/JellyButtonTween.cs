/*
 * Gives a tk2d UI button an elastic press effect by scaling either this object's tk2dBaseSprite
 * (FENCY) or a separate target transform (CHILD). InitData records the resting scale once in
 * Awake, and every later scale is a multiple of it. OnEnable hooks the down and up or release
 * handlers to uiItem and snaps back to rest, and OnDisable unhooks them. With a positive
 * tweenDuration each press and release starts a HOTween keyed by the object's name, otherwise the
 * scale jumps at once.
 */
using UnityEngine;
using Holoville.HOTween;

public class JellyButtonTween : tk2dUIBaseItemControl
{
	private const string TWEEN_KEY = "BUTTON_TWEEN_";		// HOTween에 사용하는 Key
	public enum TWEEN_MODE{ FENCY, CHILD };		// 사용하는 오브젝트
	
	public TWEEN_MODE mode;			// 사용하는 오브젝트
	public bool isDownScale;
	[SerializeField]
	private bool useOnReleaseInsteadOfOnUp = false;		// OnUp,OnRelease 결정
	public bool UseOnReleaseInsteadOfOnUp{get{return useOnReleaseInsteadOfOnUp;}}		// OnUp,OnRelease 결정
	
	private bool internalTweenInProgress = false;		// 트윈 진행 잠금
	
	public Transform target;		// 타겟

	private Vector3 targetUpScale;			// 오브젝트의 평상시 크기
	private tk2dBaseSprite targetSprite;	// 타겟이 fency일 경우 사용

	public float onDownScale = 0.9f;		// 0.9배 작아진다.
	public float onUpScale = 1.1f;			// 1.1배 커진다.
	public float tweenDuration = 1.3f;		// HOTween 진행시간
	
	private bool isTweeningUp = true;		// [True]Up 일때 [False]Down 일때
	
	void Awake()
	{
		InitData();
	}
	
	void OnEnable()
	{
		if (uiItem)
		{						
			uiItem.OnDown += ButtonDown;

			if (useOnReleaseInsteadOfOnUp)
				uiItem.OnRelease += ButtonUp;
			else
				uiItem.OnUp += ButtonUp;
		}
		
		internalTweenInProgress = false;
		
		SetUpScale();
	}
	
	void OnDisable()
	{
		if (uiItem)
		{			
			uiItem.OnDown -= ButtonDown;
			if (useOnReleaseInsteadOfOnUp)
				uiItem.OnRelease -= ButtonUp;
			else
				uiItem.OnUp -= ButtonUp;
		}
	}
	
	void ButtonDown()
	{
		if (tweenDuration <= 0.0f)
		{
			if (isDownScale)
				SetDownScale();
			else
				SetUpScale();
		}
		else
		{
			// Snaps to a start scale before tweening: with isDownScale it starts at rest and
			// shrinks by onDownScale, otherwise it starts at onDownScale and grows to onUpScale,
			// so 0.9 then 1.1 times rest by default.
			if (isDownScale)
				SetUpScale();
			else
				SetDownScale();
			TweenButton(false);
			internalTweenInProgress = true;
		}		
	}
	
	void ButtonUp()
	{
		if (tweenDuration <= 0.0f)
		{
			SetUpScale();
		}
		else
		{
			TweenButton(true);
			internalTweenInProgress = true;
		}				
	}	

	void TweenButton(bool forUp)
	{
		// Ignores a second call in the same direction; isTweeningUp starts true, so a release
		// before any press tweens nothing.
		if (isTweeningUp == forUp)	return;
		
		// Completes the running tween at once so the new one starts from its finished scale.
		if (internalTweenInProgress)
			HOTween.Complete(TWEEN_KEY + gameObject.name);
		
		isTweeningUp = forUp;
		
		float scale = isDownScale ? onDownScale : onUpScale;
		Vector3 desScale = forUp ? targetUpScale : targetUpScale * scale;
		
		// EaseOutElastic with amplitude 1.2 and period 0.15 gives the overshoot, and OnComplete
		// clears the in-progress flag.
		TweenParms tp = new TweenParms()
			.Id(TWEEN_KEY + gameObject.name)					
			.Ease(EaseType.EaseOutElastic, 1.2f, 0.15f)
			.OnComplete(OnCompleteTween);
		
		switch (mode)
		{
		case TWEEN_MODE.FENCY:
			// These are the same properties InitData read the resting scale from, so rest and
			// tween targets stay in one space.
			tp.Prop("scale", desScale);
			HOTween.To(targetSprite, tweenDuration, tp);
			break;
			
		case TWEEN_MODE.CHILD:
			tp.Prop("localScale", desScale);
			HOTween.To(target, tweenDuration, tp);
			break;
		}
	}
	
	void OnCompleteTween()
	{
		internalTweenInProgress = false;
	}
	
	public void InternalSetUseOnReleaseInsteadOfOnUp(bool state)
	{
		useOnReleaseInsteadOfOnUp = state;
	}
	
	void SetUpScale()
	{
		switch (mode)
		{
		case TWEEN_MODE.FENCY:
			targetSprite.scale = targetUpScale;
			break;
			
		case TWEEN_MODE.CHILD:
			target.localScale = targetUpScale;
			break;
		}
	}
	
	void SetDownScale()
	{
		switch (mode)
		{
		case TWEEN_MODE.FENCY:
			targetSprite.scale = targetUpScale * onDownScale;
			break;
			
		case TWEEN_MODE.CHILD:
			target.localScale = targetUpScale * onDownScale;
			break;
		}
	}
	
	void InitData()
	{
		switch (mode)
		{
		case TWEEN_MODE.FENCY:
			targetSprite = transform.GetComponent<tk2dBaseSprite>();
			targetUpScale = targetSprite.scale;
			break;
			
		case TWEEN_MODE.CHILD:
			targetUpScale = target.localScale;
			break;
		}
	}
}
