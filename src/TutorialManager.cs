/*
 * Runs the scripted tutorials on the 5x5 board of its GameManager base. "rule" teaches two-tile
 * crossings, "bonus" teaches three-tile, four-tile and double-pair matches and the gauge, and
 * "full" runs both in a row. StartTutorial lays out a board from a 25-entry array and starts the
 * step coroutine for Step 0. Each coroutine run shows one stage and raises Step when done, so Step
 * counts the stages shown. OnClickTile admits only the cell expected for the current Step, OnTouch
 * checks for a match and reruns the coroutine for the next stage, and startedStep keeps one stage
 * from starting twice.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class TutorialManager : GameManager
{
    /// <summary>
    /// The Step whose coroutine was last started from a tap. It starts at -1 so the first accepted
    /// tap never equals Step.
    /// </summary>
    private int startedStep = -1;
    /// <summary>
    /// Layouts are read row by row in SetTutorialBoard, index n = y * 5 + x. Index 10 sets this[0,
    /// 2] and index 14 sets this[4, 2]; both hold 1, the pair that meets at the centre (2, 2) in
    /// the first rule stage.
    /// </summary>
    int[] STEP1_1 = {
        -1, -1,  3, -1, -1,
        -1, -1, -1, -1, -1,
         1, -1, -1, -1,  1,
        -1, -1, -1, -1, -1,
        -1, -1,  2, -1, -1
    };
    /// <summary>
    /// Second crossing stage: the equal entries are now this[2, 0] and this[2, 4] (both 3), in
    /// column 2 above and below the centre.
    /// </summary>
    int[] STEP1_2 =  {
        -1, -1,  3, -1, -1,
        -1, -1, -1, -1, -1,
         2, -1, -1, -1,  1,
        -1, -1, -1, -1, -1,
        -1, -1,  3, -1, -1
    };
    /// <summary>
    /// Third crossing stage: the equal pair is this[0, 2] and this[2, 4] (both 2), one on the row
    /// and one on the column, meeting at the centre.
    /// </summary>
    int[] STEP1_3 =       {
        -1, -1,  3, -1, -1,
        -1, -1, -1, -1, -1,
         2, -1, -1, -1,  1,
        -1, -1, -1, -1, -1,
        -1, -1,  2, -1, -1
    };
    int[] STEP1 =   {
        -1,  3, -1, -1,  2,
        -1, -1, -1, -1, -1,
         1, -1, -1, -1,  1,
        -1, -1, -1, -1, -1,
         2,  3, -1, -1, -1
    };
    /// <summary>
    /// Bonus layout. Around the centre, this[1, 2], this[2, 3] and this[3, 2] all hold 1, the three
    /// tiles the first bonus stage matches at once. The coroutines dim and restore other cells by
    /// reading their ColorTile, so each of those cells must hold a tile.
    /// </summary>
    int[] STEP2 = {
        -2,  4, -1, -1,  -2,
        -1, -1,  2, -1,  -1,
         5,  1, -1,  1,  6,
         3,  2,  1,  2,  3,
        -2,  4,  2, -1,  -2
    };
	/// <summary>
	/// Refers to whichever layout SetTutorialBoard applied last; the assignment shares the array
	/// rather than copying it.
	/// </summary>
	int[] Tuto_Step = new int[25];
    /// <summary>
    /// Invoked at the end of the last stage of each tutorial, when set.
    /// </summary>
    public System.Action OnFinishTutorial;
    public tk2dTextMesh txtExplain;
    public GameObject finger;
    public GameObject[] guideSign;
    /// <summary>
    /// Number of stages shown so far. StartTutorial resets it to 0, and it rises only at the end of
    /// each coroutine run, after that run's waits.
    /// </summary>
    int Step;
    string type;
    /// <summary>
    /// Holds the iterator last handed to StartCoroutine; a fresh one is made for every stage.
    /// </summary>
    IEnumerator coroutine;
    /// <summary>
    /// Hides the finger and the gauge, resets Step, builds the first board for the type and starts
    /// its Step 0 stage. "full" opens on the same faded board as "rule".
    /// </summary>
    public void StartTutorial(string _type)
    {
        finger.SetActive(false);
        boosterGauge.gameObject.SetActive(false);
        Step = 0;
        type = _type;
        if (_type.Equals("rule"))
        {
            SetTutorialBoard(STEP1_1, true);
            coroutine = RuleTutorial();
        }
        else if (_type.Equals("bonus"))
        {
            SetTutorialBoard(STEP2);
            coroutine = BonusTutorial();
        }
        else if (_type.Equals("full"))
        {
            SetTutorialBoard(STEP1_1, true);
            coroutine = FullTutorial();
        }
        StartCoroutine(coroutine);
    }
    public override void OnClickTile(Point _pt)
    {
        // A tap is dropped unless it lands on the cell the stage just shown points to; Step is
        // already one past that stage here. Board objects are compared, so only that exact cell
        // passes, and a Step without a branch accepts any cell.
        if (type.Equals("rule") || type.Equals("full"))
        {
            // Steps 1 to 3 are the crossing stages and step 4 the three-tile stage, all answered at
            // the centre cell.
            if (Step == 1 || Step == 2 || Step == 3 || Step == 4)
            {
                if (this[_pt] != this[2, 2])
                    return;
            }
            else if (Step == 5)
            {
                if (this[_pt] != this[2, 3])
                    return;
            }
            else if (Step == 6)
            {
                if (this[_pt] != this[1, 3])
                    return;
            }
        }
        else
        {
            // Bonus has three prompted stages, hinted at (2, 2), (2, 3) and (1, 3) in turn; full
            // uses the same cells at its Steps 4 to 6.
            if (Step == 1)
            {
                if (this[_pt] != this[2, 2])
                    return;
            }
            else if (Step == 2)
            {
                if (this[_pt] != this[2, 3])
                    return;
            }
            else if (Step == 3)
            {
                if (this[_pt] != this[1, 3])
                    return;
            }
        }
        OnTouch(_pt);
    }
    /// <summary>
    /// Returns every child of both tile containers to BMPool, so a new layout starts with no
    /// leftover tiles.
    /// </summary>
    public void AbandonTiles()
    {
        for (int i = 0; i < containerD.transform.childCount; i++)
        {
            BMPool.Abandon(containerD.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < containerC.transform.childCount; i++)
        {
            BMPool.Abandon(containerC.transform.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Rebuilds the whole board from a 25-entry layout. colorDict is emptied, old tiles go back to
    /// the pool and both containers are moved before each cell is reset and set up from its entry.
    /// </summary>
    void SetTutorialBoard(int[] _step, bool isOn = false)
    {
        int n = 0;
        colorDict.Clear();
        Tuto_Step = _step;
        AbandonTiles();
        IsGameStart = true;
        // Both containers get the same offset. The finger adds containerC's position to a cell
        // position while hints sit in containerD, and both line up with the cells only because the
        // offsets match.
        containerC.transform.localPosition = new Vector3(2.5f,5,0);
        containerD.transform.localPosition = new Vector3(2.5f, 5, 0);
        for (int y = 0; y < 5; ++y)
        {
            for (int x = 0; x < 5; ++x)
            {
                Board board = this[x, y];
                board.ResetBoard();
                board.SetupBoard(Tuto_Step[n]);
           
                n++;
            }
        }
        // Fades the 16 cells outside row 2 and column 2 to alpha 0.4, leaving only the cross
        // through the centre at full strength.
        if (isOn)
        {
            this[0, 0].SetDefaultTileAlpha(0.4f);
            this[0, 1].SetDefaultTileAlpha(0.4f);
            this[1, 0].SetDefaultTileAlpha(0.4f);
            this[1, 1].SetDefaultTileAlpha(0.4f);

            this[3, 0].SetDefaultTileAlpha(0.4f);
            this[3, 1].SetDefaultTileAlpha(0.4f);
            this[4, 0].SetDefaultTileAlpha(0.4f);
            this[4, 1].SetDefaultTileAlpha(0.4f);


            this[0, 3].SetDefaultTileAlpha(0.4f);
            this[0, 4].SetDefaultTileAlpha(0.4f);
            this[1, 3].SetDefaultTileAlpha(0.4f);
            this[1, 4].SetDefaultTileAlpha(0.4f);

            this[3, 3].SetDefaultTileAlpha(0.4f);
            this[3, 4].SetDefaultTileAlpha(0.4f);
            this[4, 3].SetDefaultTileAlpha(0.4f);
            this[4, 4].SetDefaultTileAlpha(0.4f);
        }
        // Refills colorDict with keys 1 to 8, each mapped to 0, after the Clear at the top.
        for (int i = 1; i < 9; i++)
        {
            colorDict.Add(i, 0);
        }
    }
    /// <summary>
    /// Only empty cells respond. The click effect plays for each such tap, but a match is checked
    /// only when no coroutine has yet been started for this Step. While a stage is still waiting to
    /// raise Step, further taps stop at the startedStep check.
    /// </summary>
    void OnTouch(Point _pt)
    {
        if (this[_pt].ColorTile == null)
        {
            clickBoard = this[_pt];
            OnClickEffect();
            if (startedStep == Step)
                return;
            // On a match the hint signs are hidden and the tutorial's coroutine starts again; it
            // reads Step to pick the next stage.
            if (FindColorTile(this[_pt]))
            {
                BMSoundHelper.Play("2_matchBasic");
                StopGuideFlash();
                if(type.Equals("rule"))
                {
                    coroutine = RuleTutorial();
                }
                else if(type.Equals("bonus"))
                {
                    coroutine = BonusTutorial();
                }
                else if(type.Equals("full"))
                {
                    coroutine = FullTutorial();
                }
                startedStep = Step;
                StartCoroutine(coroutine);
            }
        }
    }
    /// <summary>
    /// Three crossing stages and a closing step. Stage 0 points at the centre, shakes the equal
    /// pair and flashes the cells between them and the centre. Stages 1 and 2 shrink the finger,
    /// wait, swap to the next layout and repeat. Stage 3 finishes. Step++ runs after every branch,
    /// so it ends at 4.
    /// </summary>
    IEnumerator RuleTutorial()
    {
        if (Step == 0)
        {
            yield return new WaitForSeconds(0.2f);
            txtExplain.text = "^CFFFFFFFFYou can ^C1FCFC1FFmatch ^CFFFFFFFFif there are\n^C1FCFC1FF2 same tiles ^CFFFFFFFFon the ^C1FCFC1FFintersection.";
            finger.SetActive(true);
            finger.transform.localScale = Vector3.one;
            // The cell position is offset by containerC's position, and z is fixed at -1.
            Vector3 pos = this[2, 2].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[0, 2].ShakeTile();
            this[4, 2].ShakeTile();
            // Read as x, y pairs: cells (1, 2) and (3, 2), which lie between the shaken tiles and
            // the centre.
            FlashGuide(new int[] { 1, 2, 3, 2 });
            FlashHint(new int[] { 2, 2 });
        }
        else if (Step == 1)
        {
            // The finger shrinks over 0.2 seconds, and the old board stays up for one second
            // before the new layout replaces it; the scale goes back to one after.
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(1);
            SetTutorialBoard(STEP1_2, true);
            yield return new WaitForSeconds(0.2f);
            txtExplain.text = "^CFFFFFFFFYou can ^C1FCFC1FFmatch ^CFFFFFFFFif there are\n^C1FCFC1FF2 same tiles ^CFFFFFFFFon the ^C1FCFC1FFintersection.";
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[2, 2].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[2, 0].ShakeTile();
            this[2, 4].ShakeTile();
            FlashGuide(new int[] { 2, 1, 2, 3 });
            FlashHint(new int[] { 2, 2 });
        }
        else if (Step == 2)
        {
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(1);
            SetTutorialBoard(STEP1_3, true);
            yield return new WaitForSeconds(0.2f);
            txtExplain.text = "^CFFFFFFFFYou can ^C1FCFC1FFmatch ^CFFFFFFFFif there are\n^C1FCFC1FF2 same tiles ^CFFFFFFFFon the ^C1FCFC1FFintersection.";
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[2, 2].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[0, 2].ShakeTile();
            this[2, 4].ShakeTile();
            FlashGuide(new int[] { 1, 2, 2, 3 });
            FlashHint(new int[] { 2, 2 });
        }
        else if (Step == 3)
        {
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(1);
            if (OnFinishTutorial != null)
                OnFinishTutorial();
            // Stops the HOTween tweens registered under the id "shake".
            HOTween.Kill("shake");
        }
        Step++;
    }
    /// <summary>
    /// Four stages on STEP2. Stage 0 dims ten tiles to alpha 0.4 so the three 1s stand out. Stage 1
    /// restores this[1, 3], this[3, 3], this[2, 1] and this[2, 4] (all 2), which cross at (2, 3);
    /// that cell must be empty by then for OnTouch to accept it. Stage 2 restores this[0, 3] and
    /// this[4, 3] (both 3) and this[1, 0] and this[1, 4] (both 4), two pairs crossing at (1, 3).
    /// </summary>
    IEnumerator BonusTutorial()
    {
        Color shadow = new Color(1f, 1f, 1f, 0.4f);
        Color origin = new Color(1f, 1f, 1f, 1f);
        if (Step == 0)
        {

            // Each cell listed here must hold a tile, because its ColorTile is read directly.
            this[0, 2].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[0, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[1, 0].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[1, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[1, 4].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[2, 1].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[2, 4].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[3, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[4, 2].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[4, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;

            yield return new WaitForSeconds(0.2f);
            // The gauge is hidden by StartTutorial and shown from this stage on.
            boosterGauge.gameObject.SetActive(true);
            txtExplain.text = "^C1FCFC1FFMatch 3 tiles ^CFFFFFFFFat once.\nGet more ^C1FCFC1FFscore ^CFFFFFFFFand fill up the ^C1FCFC1FFgauge.";
            finger.SetActive(true);
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[2, 2].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            
            this[1, 2].ShakeTile();
            this[2, 3].ShakeTile();
            this[3, 2].ShakeTile();
            FlashHint(new int[] { 2, 2 });
        }
        else if (Step == 1)
        {
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(0.2f);

            this[1, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[2, 1].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[2, 4].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[3, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;

            yield return new WaitForSeconds(0.2f);

            txtExplain.text = "^CFFFFFFFFYou can ^C1FCFC1FFmatch 4 tiles ^CFFFFFFFFat once.";
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[2, 3].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[1, 3].ShakeTile();
            this[2, 1].ShakeTile();
            this[2, 4].ShakeTile();
            this[3, 3].ShakeTile();

			// Flashes (2, 2), the cell between this[2, 1] and the hinted (2, 3).
			FlashGuide(new int[]{2, 2});
            FlashHint(new int[] { 2, 3 });
        }
        else if (Step == 2)
        {
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(0.2f);

            this[0, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[1, 0].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[1, 4].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[4, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;

            yield return new WaitForSeconds(0.2f);
            txtExplain.text = "^CFFFFFFFFYou can also ^C1FCFC1FFmatch\n2 pairs of tiles ^CFFFFFFFFat once.";
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[1, 3].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[0, 3].ShakeTile();
            this[1, 0].ShakeTile();
            this[1, 4].ShakeTile();
            this[4, 3].ShakeTile();
            // The pairs give (1, 1) and (1, 2) between the column pair and (1, 3), and (2, 3) and
            // (3, 3) between it and this[4, 3].
            FlashGuide(new int[] { 1, 1, 1, 2, 2, 3, 3, 3 });
            FlashHint(new int[] { 1, 3 });
        }
        else if (Step == 3)
        {

            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(0.2f);

            // These two hold different entries (5 and 6), so they show the player an unmatchable
            // leftover.
            this[0, 2].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[4, 2].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            yield return new WaitForSeconds(1.2f);
            txtExplain.text = "^CFFFFFFFFFill up the ^C1FCFC1FFgauge ^CFFFFFFFFcompletely\nto get ^C1FCFC1FFbonus coins.";
            yield return new WaitForSeconds(2f);

            // The unmatched tiles are removed before the "no matchable tiles" message appears.
            this[0, 2].PopColorTile();
            this[4, 2].PopColorTile();
            yield return new WaitForSeconds(0.5f);
            txtExplain.text = "^CFFFFFFFFThere's ^C1FCFC1FFno matchable ^CFFFFFFFFtiles.\n^C1FCFC1FFLevel Completed!";
            yield return new WaitForSeconds(2f);
            if (OnFinishTutorial != null)
                OnFinishTutorial();
            // BoosterPoint is reset to 0 after the finish callback has run.
            BoosterPoint = 0;
        }
        Step++;
    }
    /// <summary>
    /// Runs rule stages 0 to 2 unchanged, then from stage 3 switches to STEP2 and repeats the bonus
    /// stages with Step offset by three, dimming to alpha 0.3 instead of 0.4. The finger stays
    /// active from stage 0, so later stages only rescale it. Step ends at 7, and the shake tweens
    /// are killed at the end as in the rule tutorial.
    /// </summary>
    IEnumerator FullTutorial()
    {
        Color shadow = new Color(1f, 1f, 1f, 0.3f);
        Color origin = new Color(1f, 1f, 1f, 1f);
        if (Step == 0)
        {
            yield return new WaitForSeconds(0.2f);
            txtExplain.text = "^CFFFFFFFFYou can ^C1FCFC1FFmatch ^CFFFFFFFFif there are\n^C1FCFC1FF2 same tiles ^CFFFFFFFFon the ^C1FCFC1FFintersection.";
            finger.SetActive(true);
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[2, 2].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[0, 2].ShakeTile();
            this[4, 2].ShakeTile();
            FlashGuide(new int[] { 1, 2, 3, 2 });
            FlashHint(new int[] { 2, 2 });
        }
        else if (Step == 1)
        {
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(1);
            SetTutorialBoard(STEP1_2, true);
            yield return new WaitForSeconds(0.2f);
            txtExplain.text = "^CFFFFFFFFYou can ^C1FCFC1FFmatch ^CFFFFFFFFif there are\n^C1FCFC1FF2 same tiles ^CFFFFFFFFon the ^C1FCFC1FFintersection.";
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[2, 2].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[2, 0].ShakeTile();
            this[2, 4].ShakeTile();
            FlashGuide(new int[] { 2, 1, 2, 3 });
            FlashHint(new int[] { 2, 2 });
        }
        else if (Step == 2)
        {
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(1);
            SetTutorialBoard(STEP1_3, true);
            yield return new WaitForSeconds(0.2f);
            txtExplain.text = "^CFFFFFFFFYou can ^C1FCFC1FFmatch ^CFFFFFFFFif there are\n^C1FCFC1FF2 same tiles ^CFFFFFFFFon the ^C1FCFC1FFintersection.";
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[2, 2].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[0, 2].ShakeTile();
            this[2, 4].ShakeTile();
            FlashGuide(new int[] { 1, 2, 2, 3 });
            FlashHint(new int[] { 2, 2 });
        }
        else if (Step == 3)
        {
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(1);
            // Loaded without isOn, so SetTutorialBoard fades no cell; the sprite colours below do
            // the dimming.
            SetTutorialBoard(STEP2);

            this[0, 2].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[0, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[1, 0].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[1, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[1, 4].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[2, 1].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[2, 4].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[3, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[4, 2].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;
            this[4, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = shadow;

            yield return new WaitForSeconds(0.2f);
            boosterGauge.gameObject.SetActive(true);
            txtExplain.text = "^C1FCFC1FFMatch 3 tiles ^CFFFFFFFFat once.\nGet more ^C1FCFC1FFscore ^CFFFFFFFFand fill up the ^C1FCFC1FFgauge.";
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[2, 2].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[1, 2].ShakeTile();
            this[2, 3].ShakeTile();
            this[3, 2].ShakeTile();


            FlashHint(new int[] { 2, 2 });
        }
        else if (Step == 4)
        {
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(0.2f);

            this[1, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[2, 1].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[2, 4].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[3, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;

            yield return new WaitForSeconds(0.2f);

            txtExplain.text = "^CFFFFFFFFYou can ^C1FCFC1FFmatch 4 tiles ^CFFFFFFFFat once.";
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[2, 3].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[1, 3].ShakeTile();
            this[2, 1].ShakeTile();
            this[2, 4].ShakeTile();
            this[3, 3].ShakeTile();

            FlashGuide(new int[] { 2, 2 });
            FlashHint(new int[] { 2, 3 });
        }
        else if (Step == 5)
        {

            // Stage 5 here matches bonus stage 2, hinting the double-pair match at (1, 3).
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(0.2f);

            this[0, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[1, 0].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[1, 4].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[4, 3].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;

            yield return new WaitForSeconds(0.2f);
            txtExplain.text = "^CFFFFFFFFYou can also ^C1FCFC1FFmatch\n2 pairs of tiles ^CFFFFFFFFat once.";
            finger.transform.localScale = Vector3.one;
            Vector3 pos = this[1, 3].LocalPosition + containerC.transform.localPosition;
            pos.z = -1;
            finger.transform.localPosition = pos;
            this[0, 3].ShakeTile();
            this[1, 0].ShakeTile();
            this[1, 4].ShakeTile();
            this[4, 3].ShakeTile();
            FlashGuide(new int[] { 1, 1, 1, 2, 2, 3, 3, 3 });
            FlashHint(new int[] { 1, 3 });
        }
        else if (Step == 6)
        {

            // The closing stage, as in bonus stage 3, followed by the shake tweens being killed.
            HOTween.To(finger.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));
            yield return new WaitForSeconds(0.2f);

            this[0, 2].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            this[4, 2].ColorTile.transform.GetComponent<tk2dSprite>().color = origin;
            yield return new WaitForSeconds(1.2f);
            txtExplain.text = "^CFFFFFFFFFill up the ^C1FCFC1FFgauge ^CFFFFFFFFcompletely\nto get ^C1FCFC1FFbonus coins.";
            yield return new WaitForSeconds(2f);

            this[0, 2].PopColorTile();
            this[4, 2].PopColorTile();
            yield return new WaitForSeconds(0.5f);
            txtExplain.text = "^CFFFFFFFFThere's ^C1FCFC1FFno matchable ^CFFFFFFFFtiles.\n^C1FCFC1FFLevel Completed!";
            yield return new WaitForSeconds(2f);
            if (OnFinishTutorial != null)
                OnFinishTutorial();
            BoosterPoint = 0;
            HOTween.Kill("shake");
        }
        Step++;
    }
    /// <summary>
    /// Takes x, y pairs and starts the guide loop on each cell, so the array length must be even.
    /// </summary>
    void FlashGuide(int[] pts)
    {
        for(int i = 0; i < pts.Length; i+=2)
        {
            this[pts[i],pts[i+1]].TurnOnGuideLoop();
        }
    }
    /// <summary>
    /// Uses one guide sign per pair, in order, so guideSign needs at least pts.Length / 2 entries.
    /// Parenting to containerD and using the cell's LocalPosition puts the sign over the cell.
    /// </summary>
    void FlashHint(int[] pts)
    {
        int k = 0;
        for (int i = 0; i < pts.Length; i+=2)
        {
			
            guideSign[k].SetActive(true);
            guideSign[k].transform.parent = containerD.transform;
            guideSign[k].transform.localPosition = this[pts[i], pts[i + 1]].LocalPosition;
            k++;
        }
    }
    /// <summary>
    /// Hides every guide sign and parents it back to this object, undoing FlashHint for all signs,
    /// used or not.
    /// </summary>
    void StopGuideFlash()
    {
        
        for(int i = 0; i < guideSign.Length; i++)
        {
            guideSign[i].transform.parent = this.transform;
            guideSign[i].SetActive(false);
        }
    }
}
