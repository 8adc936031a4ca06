/*
 * Animates a tk2d text label counting toward a number with HOTween, optionally pulses the object's
 * scale, and plays a sound. Do counts up, starting from zero or from the wallet's coin count.
 * DoReverse counts down from the coin count by a given amount. Both tween the num field, redraw
 * the label from it, and group their tweens in a Sequence whose id is built from the GameObject
 * name, so a new call first completes any run still going on the same object. The Sequence they
 * return is already playing.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;

public class CountAnimation : MonoBehaviour
{
    #region Public Field
    [HideInInspector]
    public int num;                                                 // 현재 카운트 값
    public numericType type;
    public tk2dTextMesh text;
    #endregion

    #region Public Method
	/// <summary>
	/// isTime shows num as minutes and seconds instead of using numOption; the callback runs from
	/// the count tween's OnComplete.
	/// </summary>
	public Sequence Do(int target, float durationSec, bool isTime, bool isFromZero = false, 
        bool needScaleAnimation = true, string numOption = "F0", System.Action callback = null)
    {
        // 카운트 애니메이션이 진행중일때 중복 실행 방지
        HOTween.Complete(gameObject.name + "_COUNT_ANIMATION");

        if (isFromZero)
        {
            num = 0;
        }
        else
        {
            num = Wallet.GetItemCount("coin");
        }

        Sequence seq = new Sequence(new SequenceParms().Id(gameObject.name + "_COUNT_ANIMATION"));

        Tweener targetNumTween = HOTween.To(this,
            durationSec,
            new TweenParms().Prop("num", target)
            .OnUpdate(() =>
            {
                if (isTime)
                    UpdateTimeText(numOption);
                else
                    UpdateText(numOption);
            })
            .OnComplete(() =>
            {
                // Sets num to target before the last redraw and the callback, so both see the
                // exact end value.
                num = target;
                if(isTime)
                    UpdateTimeText(numOption);
                else
                    UpdateText(numOption);

                if (callback != null)
                    callback();
            })
            );
        seq.Insert(0, targetNumTween);

        if (needScaleAnimation)
        {
            // Each of the two yoyo loops takes half of durationSec, so the pulse fits the count;
            // with 1s the scale reaches 1.3 at 0.5s and is back at 1 at 1s.
            Tweener scaleUpTween = HOTween.To(transform,
                durationSec * 0.5f,
                new TweenParms().Prop("localScale", Vector3.one * 1.3f)
                .Id(gameObject.name + "_COUNT_ANIMATION")
                .Loops(2, LoopType.Yoyo)
                .Ease(EaseType.EaseInOutQuad)
                );
            seq.Insert(0, scaleUpTween);
        }

        BMSoundHelper.Play("12_scoreUp");
		seq.Play();
        return seq;
    }

    /// <summary>
    /// 빼는거. 카운팅해서 끝나면 콜백
    /// </summary>
    public Sequence DoReverse(int minus, float durationSec, bool needScaleAnimation = true, string numOption = "F0", System.Action callback = null)
    {
        // 카운트 애니메이션이 진행중일때 중복 실행 방지
        // Completed before the wallet is read, so a pending deduction in its callback is counted.
        HOTween.Complete(gameObject.name + "_COUNT_ANIMATION");
        var _wallet = Wallet.GetItemCount("coin");
        num = _wallet;
        // For 500 coins and minus 120 the label counts 500 to 380; nothing clamps target, so minus
        // larger than the wallet gives a negative target.
        var target = _wallet - minus;

        // This scale tween has no yoyo and stops at 1.2, so the Sequence's OnComplete puts the
        // scale back to one before the callback.
        Sequence seq = new Sequence(new SequenceParms().Id(gameObject.name + "_COUNT_ANIMATION").OnComplete(() =>
        {
            this.transform.localScale = Vector3.one;
            if (callback != null)
                callback();
        }));

        Tweener targetNumTween = HOTween.To(this,
            durationSec,
            new TweenParms().Prop("num", target)
            .OnUpdate(() =>
            {
                UpdateText(numOption);
            })
            .OnComplete(() =>
            {
                num = target;
                UpdateText(numOption);
            })
            );
        seq.Insert(0, targetNumTween);

        if (needScaleAnimation)
        {
            Tweener scaleUpTween = HOTween.To(transform,
                0.3f,
                new TweenParms().Prop("localScale", Vector3.one * 1.2f)
                .Id(gameObject.name + "_COUNT_ANIMATION")
                .Ease(EaseType.EaseInOutQuad)
                );
            // Starts at 1s and runs 0.3s, so the Sequence and its callback take at least 1.3s even
            // when durationSec is shorter.
            seq.Insert(1f, scaleUpTween);
        }

        BMSoundHelper.Play("12_scoreUp");
        seq.Play();
        return seq;
    }

    void UpdateText(string numOption)
    {
        text.text = num.ToString(numOption);
    }

    void UpdateTimeText(string numOption)
    {
        // Whole minutes and the remaining seconds, two digits each; 125 gives "02:05".
        text.text = string.Format("{0:D2}:{1:D2}", num / 60, num % 60);
    }

    public int GetTextLength()
    {
        return text.text.Length;
    }

    public void Reset()
    {
        num = 0;
        text.text = string.Empty;
    }
    #endregion

    #region Definition
    public enum numericType
    {
        INT
    }
    #endregion
}
