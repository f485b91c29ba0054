/*
 * Coin counter that counts up toward a new total by 2 per frame; a lower total, or a call with
 * animation off, is shown at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiCoins : MonoBehaviour {
	[SerializeField]
	Text coinsText;


	int coins;
	int currCoins;
	

	Coroutine animationCoroutine;


	public void SetCoins(int coins, bool animation = true) {
		if(animationCoroutine != null) {
			StopCoroutine(animationCoroutine);
		}

		this.coins = coins;

		if(animation && currCoins < this.coins) {
			animationCoroutine = StartCoroutine(Animation());
		}
		else {
			currCoins = this.coins;
		}

		coinsText.text = currCoins.ToString();
	}

	/// <summary>
	/// Each step is clamped at the target, so going from 10 to 15 shows 12, 14 and then 15.
	/// </summary>
	IEnumerator Animation() {
		while(currCoins < coins) {
			currCoins += 2;

			if(currCoins > coins) {
				currCoins = coins;
			}

			coinsText.text = currCoins.ToString();

			yield return null;
		}
	}
}
