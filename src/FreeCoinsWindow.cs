/*
 * Free-coins window that works like the energy window. The ad button stays disabled until a video
 * is ready. A successful view bumps the coins ad counter and logs an analytics event before the
 * caller's onVideoResult runs. Hide clears the callbacks and stops the readiness polling.
 */
using System;
using System.Collections;
using UnityEngine;

public class FreeCoinsWindow : Window
{
	public Action<bool> onVideoResult;
	public Action onClickCloseButton;
	[SerializeField]
	private GameObject adsButtonEnabled;
	[SerializeField]
	private GameObject adsButtonDisabled;

	Coroutine waitReadyVideoCoroutine;

	public override void Show(bool animation = true)
	{
		base.Show(animation);

		InteractableButton(false);
		waitReadyVideoCoroutine = StartCoroutine(WaitReadyVideo());
	}

	public override void Hide(bool animation = true)
	{
		base.Hide(animation);
		onVideoResult = null;
		onClickCloseButton = null;
		if (waitReadyVideoCoroutine != null)
		{
			StopCoroutine(waitReadyVideoCoroutine);
		}
	}

	void InteractableButton(bool interactable)
	{
		adsButtonEnabled.SetActive(interactable);
		adsButtonDisabled.SetActive(!interactable);
	}

	/// <summary>
	/// Polls every 0.2 seconds and enables the button once; this coroutine never disables it again.
	/// </summary>
	IEnumerator WaitReadyVideo()
	{
		while (!SingletonMonoBehaviour<AdsController>.Instance.IsReady())
		{
			yield return new WaitForSeconds(0.2f);
		}

		InteractableButton(true);
	}

	void VideoResult(bool result)
	{
		if (result)
		{
			Statistics.ShowAdsCoinsCount++;
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("showAds:addCoins:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex);
		}

		if (onVideoResult != null)
		{
			onVideoResult(result);
		}
	}

	public void OnClickCloseButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
		if (onClickCloseButton != null)
		{
			onClickCloseButton();
		}
	}

	public void OnClickAdsButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
		SingletonMonoBehaviour<AdsController>.Instance.ShowVideo(VideoResult);
	}
}
