/*
 * Popup describing one boost type: Show activates it and fills icon, count and localized text,
 * using the boost type's numeric value to index boostSprites and the description array, so both
 * must follow the enum's order.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiBoostDescription : BaseMonoBehaviour {
	[SerializeField]
	Image boostImage;
	[SerializeField]
	Text boostText;
	[SerializeField]
	Sprite[] boostSprites;

	[SerializeField]
	Text descriptionText;

	string[] descriptions;


	public void Show(E_BoostType boostType, int count) {
		gameObject.SetActive(true);

		// The texts are fetched once, on the first Show, and reused after that.
		if(descriptions == null) {
			descriptions = new string[] {        
				Localization.Instance.Get("BOOST_SWAP_DESCRIPTION"),

				Localization.Instance.Get("BOOST_BREAK_DESCRIPTION"),
						      
				Localization.Instance.Get("BOOST_REMOVE_DESCRIPTION"),
						      
				Localization.Instance.Get("BOOST_FIND_DESCRIPTION")};
		}

		boostImage.sprite = boostSprites[(int)boostType];
		boostText.text = count.ToString();
		descriptionText.text = descriptions[(int)boostType];
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public bool IsShow() {
		return gameObject.activeSelf;
	}
}
