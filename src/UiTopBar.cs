using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Top bar showing energy and coins that slides in and out vertically. Awake grows the bar by the
/// camera margin, works out the show and hide positions, and starts it hidden. Show refreshes both
/// counters on every call, even when the bar is already visible. A per-second Timer, active while
/// the bar is enabled, runs the 900-second energy regeneration and the countdown for timed infinite
/// energy. Timer writes its results back into Player.
/// </summary>
public class UiTopBar : BaseMonoBehaviour
{
	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private UiEnergy uiEnergy;
	[SerializeField]
	private UiCoins uiCoins;

	Vector2 showPosition;
	Vector2 hidePosition;

	bool isShow = true;

	void OnEnable()
	{
		TimeManager.onEverySecondUpdate += Timer;
	}

	void OnDisable()
	{
		TimeManager.onEverySecondUpdate -= Timer;
	}

	protected override void Awake()
	{
		// With a height of 100 and a margin of 20, the bar becomes 120 tall, and the hide position
		// sits 140 above the show position.
		Vector2 size = rectTransform.sizeDelta;
		size.y += CameraController.margin;
		rectTransform.sizeDelta = size;

		showPosition = hidePosition = rectTransform.anchoredPosition;
		hidePosition.y += rectTransform.sizeDelta.y + CameraController.margin;
		// isShow starts true, so this call passes the guard and snaps the bar to the hidden
		// position.
		Hide(false);
	}

	void Start()
	{
	}

	public void Show(bool animation = true)
	{
		// A nonzero end date means timed infinity, which is checked before the flag for permanent
		// infinity.
		if (Player.EndDateEnergyInfinity > 0)
		{
			uiEnergy.SetInfinityTimer();
		}
		else if (Player.IsEnergyInfinity)
		{
			uiEnergy.SetInfinity();
		}
		else
		{
			uiEnergy.SetEnergy(Player.Energy, false);
		}
		uiCoins.SetCoins(Player.Coins, false);
		rectTransform.SetAsLastSibling();

		// Already visible: only the counters and sibling order are refreshed, with no new slide.
		if (isShow)
		{
			return;
		}

		isShow = true;
		rectTransform.SetAsLastSibling();
		if (animation)
		{
			StartCoroutine(Animation(hidePosition, showPosition));
		}
		else
		{
			rectTransform.anchoredPosition = showPosition;
		}
	}

	public void Hide(bool animation = true)
	{
		if (!isShow)
		{
			return;
		}

		isShow = false;
		if (animation)
		{
			StartCoroutine(Animation(showPosition, hidePosition));
		}
		else
		{
			rectTransform.anchoredPosition = hidePosition;
		}
	}

	public float GetHeight()
	{
		return rectTransform.sizeDelta.y;
	}

	public void SetEnergyInfinty()
	{
		if (Player.EndDateEnergyInfinity == 0)
		{
			uiEnergy.SetInfinity();
		}
		else
		{
			uiEnergy.SetInfinityTimer();
		}
	}

	public void SetEnergy(int energy, bool animation = true)
	{
		uiEnergy.SetEnergy(energy, animation);
	}

	public void SetCoins(int coins, bool animation = true)
	{
		uiCoins.SetCoins(coins, animation);
	}

	public void OnClickSettingsButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_2);
		var window = WindowManager.Instance.GetWindow<SettingsWindow>();
		window.onClickCloseButton += () => window.Hide();
		window.Show();
	}

	/// <summary>
	/// The timer advances at 3 per second, so a slide takes about a third of a second.
	/// </summary>
	IEnumerator Animation(Vector2 startPosition, Vector2 finishPosition)
	{
		float timer = 0;
		while (timer < 1)
		{
			timer += Time.deltaTime * 3f;
			rectTransform.anchoredPosition = Vector2.Lerp(startPosition, finishPosition, timer);
			yield return null;
		}
	}

	void Timer()
	{
		if (Player.IsEnergyInfinity)
		{
			if (Player.EndDateEnergyInfinity > 0)
			{
				// End dates are stored as UTC ticks; when one has passed, infinity is turned off
				// and energy is set to 3.
				if (DateTime.UtcNow.Ticks < Player.EndDateEnergyInfinity)
				{
					var time = new DateTime(Player.EndDateEnergyInfinity);
					int secondsToInfinityEnd = (int)time.Subtract(DateTime.UtcNow).TotalSeconds;
					uiEnergy.SetTimer(secondsToInfinityEnd.ToDateTimeFormat());
				}
				else
				{
					Player.IsEnergyInfinity = false;
					Player.EndDateEnergyInfinity = 0;
					Player.Energy = 3;
					uiEnergy.SetEnergy(Player.Energy, false);
				}
			}
		}
		else if (Player.Energy < 3)
		{
			DateTime lastDate = new DateTime(Player.LastDateEnergy);

			// A saved time in the future is pulled back to now, so the elapsed time cannot be
			// negative.
			if (lastDate > DateTime.UtcNow)
			{
				Player.LastDateEnergy = DateTime.UtcNow.Ticks;
				lastDate = DateTime.UtcNow;
			}

			int time = (int)DateTime.UtcNow.Subtract(lastDate).TotalSeconds;
			if (time < 0)
			{
				Player.Energy = 3;
				uiEnergy.SetEnergy(Player.Energy, true);
			}
			else if (time >= 900)
			{
				// Adds one energy per full 900 seconds and restarts from now: after 2000 seconds
				// it adds 2, and the remaining 200 seconds are not carried over.
				int addEnergy = time / 900;
				Player.Energy += addEnergy;
				Player.LastDateEnergy = DateTime.UtcNow.Ticks;
				PlayerPrefs.Save();
				uiEnergy.SetEnergy(Player.Energy, true);
			}
			else
			{
				// At 300 seconds elapsed, the timer shows 600 seconds left.
				uiEnergy.SetTimer((900 - time).ToDateTimeFormat());
			}
		}
	}
}
