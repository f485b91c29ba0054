/*
 * Generic error window that shows a caller-supplied title and message and sends close clicks to a
 * callback, which Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ErrorWindow : Window
{
	public Action onClickCloseButton;
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text messageText;

	public void Show(string titleText, string messageText, bool animation = true)
	{
		base.Show(animation);
		this.titleText.text = titleText;
		this.messageText.text = messageText;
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
