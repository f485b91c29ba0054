/*
 * Shows the current daily quest, with its reward coins, description and progress as value/limit.
 * The title and button text switch to the "complete" variants once the quest reports completion.
 * Close clicks go through a callback that Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestWindow : Window
{
	public Action onClickCloseButton;
	public static bool isShowDailyQuest = false;
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text coinsText;
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private Text valueText;
	[SerializeField]
	private Text buttonText;

	public void Show(DailyQuest dailyQuest, bool animation = true)
	{
		base.Show(animation);

		if (dailyQuest.IsComplete())
		{
			titleText.text = Localization.Instance.Get("DAILYQUEST_TITLE_COMPLETE");
			buttonText.text = Localization.Instance.Get("DAILYQUEST_GET_COINS");
		}
		else
		{
			titleText.text = Localization.Instance.Get("DAILYQUEST_TITLE");
			buttonText.text = Localization.Instance.Get("DAILYQUEST_UNDERSTAND");
		}

		coinsText.text = dailyQuest.Coins.ToString();
		descriptionText.text = dailyQuest.Description;
		// The current value is wrapped in a rich-text colour tag, so a quest at 2 of 5 renders as
		// a grey "2" followed by "/5".
		valueText.text = string.Format("<color=#80838C>{0}</color>/{1}", dailyQuest.Value, dailyQuest.Limit);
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
