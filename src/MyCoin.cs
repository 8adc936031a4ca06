using UnityEngine;

public class MyCoin : MonoBehaviour
{
	public tk2dTextMesh curCoin;
	int coin;

//[Cur Coin]===============
	void Start()
	{
		UpdateMyCoin();
	}
	
	public void UpdateMyCoin()
	{
		coin = PriveLio.Wallet.GetItemCount("coin");
		curCoin.text = string.Format("{0}", coin);
	}
	
	public void AnimateCoin(int _coin)
	{
		// Counts up from the shown value to the wallet total plus _coin over one second.
		int endNumber = PriveLio.Wallet.GetItemCount("coin");
		endNumber = endNumber + _coin;
		
		curCoin.GetComponent<CountAnimation>().Do(endNumber, 1.0f, false, false, true, "F0");
	
		// This text is set to the final balance right after the count animation starts.
		curCoin.text = endNumber.ToString();		
	}
}
