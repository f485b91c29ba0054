/*
 * Countdown driven by TimeManager's per-frame event. Start subscribes Update and Stop unsubscribes
 * it, so the timer advances only while TimeManager runs unpaused. The constructor restarts the
 * timer, so counting begins at creation. At the full duration the timer loops or stops, then calls
 * onComplete. On every other frame onUpdate receives the remaining and total time.
 */
using System;
using UnityEngine;

public class Timer
{
    public Timer(float duration, Action onComplete, Action<float, float> onUpdate = null, bool isLooped = false)
    {
        totalTime = duration;
        this.onComplete = onComplete;
        this.onUpdate = onUpdate;
        this.isLooped = isLooped;

        Restart();
    }

    public bool IsCounting
    {
        get { return isCounting; }
    }
    public bool IsLooped
    {
        get { return isLooped; }
    }
    public float TotalTime
    {
        get { return totalTime; }
    }
    public float PassedTime
    {
        get { return passedTime; }
    }
    public float RemainedTime
    {
        get { return totalTime - passedTime; }
    }
    public float Progress
    {
        // After ChangeDuration sets the total to 0, this divides by zero and yields NaN or
        // infinity under float rules.
        get { return passedTime / totalTime; }
    }

    private void Update(float deltaTime)
    {
        if (!isCounting)
        {
            return;
        }

        passedTime += deltaTime;
        // With duration 3 and 2.5 passed, a 0.6 frame gives 3.1, which is clamped to 3. The 0.1
        // overshoot is not carried into a looped restart.
        if (passedTime >= totalTime)
        {
            passedTime = totalTime;
            // For a looped timer, Restart zeroes passedTime before onComplete runs. Start then
            // returns early, because isCounting is still true and Update stays subscribed once.
            if (isLooped)
            {
                Restart();
            }
            else
            {
                Stop();
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            if (onUpdate != null)
            {
                onUpdate(RemainedTime, totalTime);
            }
        }
    }

    public void Restart()
    {
        passedTime = 0;
        Start();
    }

    public void Start()
    {
        if (isCounting)
        {
            return;
        }
        isCounting = true;
        TimeManager.onFarmeUpdate += Update;
    }

    public void Stop()
    {
        if (!isCounting)
        {
            return;
        }
        isCounting = false;
        TimeManager.onFarmeUpdate -= Update;
    }

    public void ChangeDuration(float time)
    {
        // Adds to the duration with a floor of zero. A total of 10 with ChangeDuration(-15) gives
        // 0, and the timer completes on its next update.
        totalTime = Mathf.Max(0, totalTime + time);
    }

    private Action onComplete;
    private Action<float, float> onUpdate;
    private bool isCounting;
    private bool isLooped;
    private float passedTime;
    private float totalTime;
}
