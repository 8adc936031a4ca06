/// <summary>
/// Holds one stage-clear result; the play scene sets Grade before storing it.
/// </summary>
public class ClearInfo
{
    public int  ClearTime;
    public int  RewardCoin;
    public int  Score;
    public int  Grade;
    public bool isPerfect;
}
