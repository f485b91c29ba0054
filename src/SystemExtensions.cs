/*
 * Formatting helpers that turn fractions into percent strings, second counts into localized
 * duration strings, and ticks into seconds.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static class SystemExtensions
{
    public static string ToPercent(this ObscuredFloat number)
    {
        return ToPercent((float)number);
    }

    public static string ToPercent(this float number)
    {
        // For 0.125 the product is 12.5, which Mathf.RoundToInt rounds to the even value 12.
        return Mathf.RoundToInt(number * 100) + "%";
    }

    public static string ToDateTimeFormat(this float time)
    {
        return ToDateTimeFormat((int)time);
    }

    public static string ToDateTimeFormat(this int time)
    {
        // The thresholds are strict. Exactly 86400 takes the hours branch as 24 h 0 min, while
        // 90000 gives 1 day and 1 hour.
        if (time > 86400)
        {
            return string.Format(Localization.Instance.Get("date_time_format"), time / 86400, (time % 86400) / 3600);
        }
        else if (time > 3600)
        {
            return string.Format(Localization.Instance.Get("date_time_format2"), time / 3600, (time % 3600) / 60);
        }
        else
        {
            return string.Format(Localization.Instance.Get("date_time_format3"), time / 60, time % 60);
        }
    }

    public static float ToSeconds(this long ticks)
    {
        //1s = 10 000 000 ticks
        return ticks / 10000000f;
    }
}
