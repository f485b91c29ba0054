/*
 * Shop row for one store item, chosen by storeItemId. It shows the item's price and marks items 1
 * to 3 as sold while infinite energy is active with no end date. A click sends the item id to a
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiTovar : MonoBehaviour
{
	public Action<int> onClickButton;
	[SerializeField]
	private GameObject soldGameObject;
	[SerializeField]
	private Text costText;
	[SerializeField]
	private int storeItemId;
	[SerializeField]
	private Button button;

	public void UpdateData()
	{
		var storeItem = SingletonResources<StoreController>.Instance.StoreItems[storeItemId];
		// Rows without a sold marker skip the sold check and keep their button state as it is.
		if (soldGameObject != null)
		{
			soldGameObject.SetActive(false);
			button.interactable = true;
			switch (storeItem.id)
			{
				case 1:
				case 2:
				case 3:
					// Here an end date of 0 means permanent infinity, so timed infinity leaves
					// these items buyable.
					if (Player.IsEnergyInfinity && Player.EndDateEnergyInfinity == 0)
					{
						soldGameObject.SetActive(true);
						button.interactable = false;
					}
					break;
			}
		}

		costText.text = storeItem.DisplayPrice;
	}

	public void OnClickButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
		if (onClickButton != null)
		{
			onClickButton(storeItemId);
		}
	}
}
