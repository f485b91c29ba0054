/*
 * Button that counts down to the next spinner ad and plays an alert animation once the time has
 * passed. It listens to the per-second tick only while enabled. Player.SpinnerAdsDate is read as
 * UTC ticks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiSpinnerButton : MonoBehaviour
{
	[SerializeField]
	private Text timerText;
	[SerializeField]
	private Animator animator;
	[SerializeField]
	private RectTransform rectTransform;

	Vector2 startPosition;
	/// <summary>
	/// The state hash is computed once so Play can use it without a string lookup.
	/// </summary>
	int alertHash = Animator.StringToHash("AlertAnimation");

	void OnEnable()
	{
		TimeManager.onEverySecondUpdate += UpdateContent;
	}

	void OnDisable()
	{
		TimeManager.onEverySecondUpdate -= UpdateContent;
	}

	void Start()
	{
		// Saves the resting position so StopAnimation can put the button back there even if it is
		// stopped partway through the animation.
		startPosition = rectTransform.anchoredPosition;
		StopAnimation();
	}

	void PlayAnimation()
	{
		animator.enabled = true;
		// Restarts the state from normalized time 0 on the base layer; Update(0) applies the first
		// frame at once.
		animator.Play(alertHash, -1, 0);
		animator.Update(0);
	}

	void StopAnimation()
	{
		animator.enabled = false;
		rectTransform.anchoredPosition = startPosition;
	}

	void UpdateContent()
	{
		var time = new DateTime(Player.SpinnerAdsDate);
		if(time < DateTime.UtcNow)
		{
			timerText.text = string.Empty;
			// These checks keep the per-second tick from restarting or stopping the animation on
			// every call.
			if(!animator.enabled)
			{
				PlayAnimation();
			}
		}
		else
		{
			var secondsLeft = (int)time.Subtract(DateTime.UtcNow).TotalSeconds;
			timerText.text = secondsLeft.ToDateTimeFormat();
			if(animator.enabled)
			{
				StopAnimation();
			}
		}
	}
}
