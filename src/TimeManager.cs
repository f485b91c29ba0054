/*
 * Central clock that raises static events from Update: one every frame carrying the delta, and
 * others about every 0.2, 1, 5 and 60 seconds. Setting IsPauseTime halts all of them, including
 * the accumulation toward the periodic ones. Disabling the object drops every subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class TimeManager : SingletonMonoBehaviour<TimeManager>
{
	public bool IsPauseTime { get; set; }

	/// <summary>
	/// The events are static, so subscribers attach without a reference to the instance and stay
	/// attached until ClearAllEvents runs.
	/// </summary>
	public static event Action<float> onFarmeUpdate = null;
	public static event Action onEverySecondUpdate = null;
	public static event Action onTimeHightUpdate = null;
	public static event Action onTimeMidleUpdate = null;
	public static event Action onTimeSlowUpdate = null;

	private void OnDisable()
	{
		ClearAllEvents();
	}

	public void Init()
	{
       
	}

	public void ClearAllEvents()
	{
		onFarmeUpdate = null;
		onEverySecondUpdate = null;
		onTimeHightUpdate = null;
		onTimeMidleUpdate = null;
		onTimeSlowUpdate = null;
	}

	private void Update()
	{
		if (IsPauseTime)
		{
			return;
		}
		UpdateTime(Time.deltaTime);
	}

    private void UpdateTime(float deltaTime)
    {
		if (onFarmeUpdate != null)
		{
			onFarmeUpdate(deltaTime);
		}

		everySecondFactor += deltaTime;
		timeHightFactor += deltaTime;
		timeMidleFactor += deltaTime;
		timeSlowFactor += deltaTime;

		if (everySecondFactor >= 1)
		{
			// Each counter resets to zero instead of subtracting its threshold, so overshoot is
			// lost. At 60 fps the 0.2 s counter reaches about 0.2004 after 12 frames and drops the
			// 0.0004. A long frame fires each event at most once.
			everySecondFactor = 0;
			if (onEverySecondUpdate != null)
			{
				onEverySecondUpdate();
			}
		}

		if (timeHightFactor >= timeHightDelta)
		{
			timeHightFactor = 0;
			if (onTimeHightUpdate != null)
			{
				onTimeHightUpdate();
			}
		}

		if (timeMidleFactor >= timeMidleDelta)
		{
			timeMidleFactor = 0;
			if (onTimeMidleUpdate != null)
			{
				onTimeMidleUpdate();
			}
		}

		if (timeSlowFactor >= timeSlowDelta)
		{
			timeSlowFactor = 0;
			if (onTimeSlowUpdate != null)
			{
				onTimeSlowUpdate();
			}
		}
    }

	private const float timeHightDelta = 0.2f;
	private const float timeMidleDelta = 5f;
	private const float timeSlowDelta = 60f;
	private float everySecondFactor = 0;
	private float timeHightFactor = 0;
	private float timeMidleFactor = 0;
	private float timeSlowFactor = 0;
}
