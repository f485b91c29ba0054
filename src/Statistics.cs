/*
 * Keeps counters for ad views and spinner starts in plain PlayerPrefs, each 0 when absent.
 */
using UnityEngine;

public class Statistics
{
    /// <summary>
    /// These keys are not obscured, and Player.Wipe does not touch them, so counts survive a wipe.
    /// Setters store any value as given, without clamping.
    /// </summary>
    public static int ShowAdsLevelCount
    {
        get { return PlayerPrefs.GetInt("show_ads_level_count", 0); }
        set { PlayerPrefs.SetInt("show_ads_level_count", value); }
    }

    public static int ShowAdsEnergyCount
    {
        get { return PlayerPrefs.GetInt("show_ads_energy_count", 0); }
        set { PlayerPrefs.SetInt("show_ads_energy_count", value); }
    }

    public static int ShowAdsCoinsCount
    {
        get { return PlayerPrefs.GetInt("show_ads_coins_count", 0); }
        set { PlayerPrefs.SetInt("show_ads_coins_count", value); }
    }

    public static int StartSpinnerCount
    {
        get { return PlayerPrefs.GetInt("start_spinner_count", 0); }
        set { PlayerPrefs.SetInt("start_spinner_count", value); }
    }
}
