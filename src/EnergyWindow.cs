/*
 * Energy refill window whose ad button stays in its disabled look until the ads controller reports
 * a video ready. Show swaps the button to disabled and starts a coroutine that polls readiness. A
 * finished video first updates statistics and analytics, then reaches the caller through
 * onVideoResult. Hide clears all three callbacks and stops the polling coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnergyWindow : Window
{
	public Action<bool> onVideoResult;
	public Action onClickCloseButton;
	public Action onClickShopButton;
	[SerializeField]
	private GameObject adsButtonEnabled;
	[SerializeField]
	private GameObject adsButtonDisabled;

	/// <summary>
	/// Kept so Hide can stop the polling if the window closes before any video is ready.
	/// </summary>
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
		onClickShopButton = null;
		if (waitReadyVideoCoroutine != null)
		{
			StopCoroutine(waitReadyVideoCoroutine);
		}
	}

	/// <summary>
	/// Two separate GameObjects stand in for the enabled and disabled looks, and exactly one of
	/// them is active at a time.
	/// </summary>
	void InteractableButton(bool interactable)
	{
		adsButtonEnabled.SetActive(interactable);
		adsButtonDisabled.SetActive(!interactable);
	}

	/// <summary>
	/// Checks five times a second and stops after the first ready report. It does not go back to
	/// the disabled look if readiness is later lost.
	/// </summary>
	IEnumerator WaitReadyVideo()
	{
		while (!SingletonMonoBehaviour<AdsController>.Instance.IsReady())
		{
			yield return new WaitForSeconds(0.2f);
		}

		InteractableButton(true);
	}

	/// <summary>
	/// Only a successful view is counted and logged with the current level index; the caller gets
	/// the result either way.
	/// </summary>
	void VideoResult(bool result)
	{
		if (result)
		{
			Statistics.ShowAdsEnergyCount++;
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("showAds:addEnergy:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex);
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

	public void OnClickShopButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
		if (onClickShopButton != null)
		{
			onClickShopButton();
		}
	}
}
