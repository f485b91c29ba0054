/*
 * Shows a window telling the player which boost has become available. Show picks the header sprite
 * and fills the message from a localized template, using the boost type as an index into the
 * sprite array, the name array and the unlock-level config. Close clicks play a sound and go to a
 * caller-set callback, which Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BoostWindow : Window
{
	public Action onClickCloseButton;
	[SerializeField]
	private Sprite[] boostSprites;
	[SerializeField]
	private Image headerImage;
	[SerializeField]
	private Text messageText;

	/// <summary>
	/// Filled on the first Show call only, and its entries follow the E_BoostType order, so the
	/// enum value doubles as the index.
	/// </summary>
	string[] boostNames;

	public void Show(E_BoostType boostType, bool animation = true)
	{
		base.Show(animation);

		if (boostNames == null)
		{
			boostNames = new string[(int)E_BoostType.Count] {
				Localization.Instance.Get("BOOST_SWAP_NAME"),
				Localization.Instance.Get("BOOST_BREAK_NAME"),
				Localization.Instance.Get("BOOST_REMOVE_NAME"),
				Localization.Instance.Get("BOOST_FIND_NAME")
			};
		}
		// boostSprites must have one entry per boost type in enum order, or this indexing goes out
		// of range.
		headerImage.sprite = boostSprites[(int)boostType];
		messageText.text = string.Format(Localization.Instance.Get("W_B_BOOST_AVAILABLE"), boostNames[(int)boostType], Config.AVAILABLE_WITH_LEVEL_BOOSTERS[(int)boostType]);
	}

	public override void Hide(bool animation = true)
	{
		base.Hide(animation);
		onClickCloseButton = null;
	}

	public void OnClickCloseButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
		if (onClickCloseButton != null)
		{
			onClickCloseButton();
		}
	}
}
