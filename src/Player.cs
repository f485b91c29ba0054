/*
 * Keeps the player's progress, inventory, account data and flags as static properties over
 * ObscuredPrefs, so every read and write goes straight to storage with no cached copy. Booleans
 * are stored as 0 or 1, and each getter supplies a default when its key is absent. The setters for
 * coins, infinite energy and each boost clear IsSync to mark local data as not synced. Wipe writes
 * defaults back for most of these keys.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class Player
{
    public static int Coins
    {
        get { return ObscuredPrefs.GetInt("coins", 0); }
        set
        {
            // Any coin value is stored as given, including a negative one, and every change clears
            // IsSync.
            ObscuredPrefs.SetInt("coins", value);
            Player.IsSync = false;
        }
    }

    public static long SpinnerFreeDate
    {
        get { return ObscuredPrefs.GetLong("spinner_free_date", 0); }
        set { ObscuredPrefs.SetLong("spinner_free_date", value); }
    }

    public static long SpinnerAdsDate
    {
        get { return ObscuredPrefs.GetLong("spinner_ads_date", 0); }
        set { ObscuredPrefs.SetLong("spinner_ads_date", value); }
    }

    //INFINITY ENERGY

    public static bool IsEnergyInfinity
    {
        get { return ObscuredPrefs.GetInt("is_energy_infinity", 0) != 0; }
        set
        {
            ObscuredPrefs.SetInt("is_energy_infinity", value ? 1 : 0);
            Player.IsSync = false;
        }
    }

    //ENERGY

    public static int Energy
    {
        // A player with no stored value starts at full energy, 3.
        get { return ObscuredPrefs.GetInt("energy", 3); }
        set
        {
            // Clamps to the range 0 to 3: setting 5 stores 3, and setting -1 stores 0.
            if (value > 3)
            {
                value = 3;
            }
            else if (value < 0)
            {
                value = 0;
            }

            // This check reads the stored value before the write below, so it must stay above
            // SetInt. Going from 3 to 2 stamps LastDateEnergy with the current UTC ticks. Going
            // from 2 to 1 keeps the earlier stamp, and setting 3 when already at 3 stamps nothing.
            // Unlike coins, energy changes leave IsSync untouched.
            if (value < 3 && Player.Energy == 3)
            {
                Player.LastDateEnergy = DateTime.UtcNow.Ticks;
            }

            ObscuredPrefs.SetInt("energy", value);
        }
    }

    /// <summary>
    /// Holds UTC DateTime ticks, written by the Energy setter when energy first drops below full; 0
    /// means it was never stamped.
    /// </summary>
    public static long LastDateEnergy
    {
        get { return ObscuredPrefs.GetLong("last_date_ticks_energy", 0); }
        set { ObscuredPrefs.SetLong("last_date_ticks_energy", value); }
    }

    public static long EndDateEnergyInfinity
    {
        get { return ObscuredPrefs.GetLong("end_date_ticks_energy_infinity", 0); }
        set { ObscuredPrefs.SetLong("end_date_ticks_energy_infinity", value); }
    }

    //BOOST

    public static int BoostSwap
    {
        // Every boost starts at 1 when its key is absent, and Wipe writes the same 1 back.
        get { return ObscuredPrefs.GetInt("boost_swap", 1); }
        set
        {
            // Negative values are floored at 0, so subtracting more than the stock empties it
            // instead of going below zero.
            ObscuredPrefs.SetInt("boost_swap", (value < 0) ? 0 : value);
            Player.IsSync = false;
        }
    }

    public static int BoostBreak
    {
        get { return ObscuredPrefs.GetInt("boost_break", 1); }
        set
        {
            ObscuredPrefs.SetInt("boost_break", (value < 0) ? 0 : value);
            Player.IsSync = false;
        }
    }

    public static int BoostRemove
    {
        get { return ObscuredPrefs.GetInt("boost_remove", 1); }
        set
        {
            ObscuredPrefs.SetInt("boost_remove", (value < 0) ? 0 : value);
            Player.IsSync = false;
        }
    }

    public static int BoostFind
    {
        get { return ObscuredPrefs.GetInt("boost_find", 1); }
        set
        {
            ObscuredPrefs.SetInt("boost_find", (value < 0) ? 0 : value);
            Player.IsSync = false;
        }
    }

    /// <summary>
    /// Maps the enum to its property. Any value outside the four handled cases returns -1, which
    /// callers can tell apart from a real count because stored counts never go below 0.
    /// </summary>
    public static int GetBoost(E_BoostType boostType)
    {
        switch (boostType)
        {
            case E_BoostType.Swap:
                return Player.BoostSwap;

            case E_BoostType.Break:
                return Player.BoostBreak;

            case E_BoostType.Remove:
                return Player.BoostRemove;

            case E_BoostType.Find:
                return Player.BoostFind;
        }

        return -1;
    }

    /// <summary>
    /// Writing through the properties keeps their floor at 0 and their IsSync reset. Unhandled enum
    /// values cause no write at all.
    /// </summary>
    public static void SetBoost(E_BoostType boostType, int value)
    {
        switch (boostType)
        {
            case E_BoostType.Swap:
                Player.BoostSwap = value;
                break;

            case E_BoostType.Break:
                Player.BoostBreak = value;
                break;

            case E_BoostType.Remove:
                Player.BoostRemove = value;
                break;

            case E_BoostType.Find:
                Player.BoostFind = value;
                break;
        }
    }

    /// <summary>
    /// Each += reads the stored count and writes the sum through the setter. For example, BoostFind
    /// 2 plus -5 gives -3, which is stored as 0.
    /// </summary>
    public static void AddBoost(E_BoostType boostType, int value)
    {
        switch (boostType)
        {
            case E_BoostType.Swap:
                Player.BoostSwap += value;
                break;

            case E_BoostType.Break:
                Player.BoostBreak += value;
                break;

            case E_BoostType.Remove:
                Player.BoostRemove += value;
                break;

            case E_BoostType.Find:
                Player.BoostFind += value;
                break;
        }
    }

    /// <summary>
    /// IsPayer, the starter pack flag and IsRateApp do not clear IsSync when set, unlike the coin
    /// and boost setters.
    /// </summary>
    public static bool IsPayer
    {
        get { return ObscuredPrefs.GetInt("is_payer", 0) != 0; }
        set { ObscuredPrefs.SetInt("is_payer", value ? 1 : 0); }
    }

    public static bool IsPurchasedStarterPack
    {
        get { return ObscuredPrefs.GetInt("is_purchased_starter_pack", 0) != 0; }
        set { ObscuredPrefs.SetInt("is_purchased_starter_pack", value ? 1 : 0); }
    }

    public static bool IsRateApp
    {
        get { return ObscuredPrefs.GetInt("is_rate_app", 0) != 0; }
        set { ObscuredPrefs.SetInt("is_rate_app", value ? 1 : 0); }
    }

    public static void SetIsCollectGift(E_GiftType giftType, bool value)
    {
        // The key is built from the enum member's name, so a member named X is stored under
        // gift_X. Renaming a member leaves its old flag unread.
        ObscuredPrefs.SetInt("gift_" + giftType.ToString(), value ? 1 : 0);
    }

    public static bool GetIsCollectGift(E_GiftType giftType)
    {
        return ObscuredPrefs.GetInt("gift_" + giftType.ToString(), 0) != 0;
    }

    //USER

    public static int Id
    {
        get { return ObscuredPrefs.GetInt("network_user_id", 0); }
        set { ObscuredPrefs.SetInt("network_user_id", value); }
    }

    public static string SessionKey
    {
        // The string getters return null when the key has never been written.
        get { return ObscuredPrefs.GetString("network_user_session_key", null); }
        set { ObscuredPrefs.SetString("network_user_session_key", value); }
    }

    public static string AccessToken
    {
        get { return ObscuredPrefs.GetString("network_user_access_token", null); }
        set { ObscuredPrefs.SetString("network_user_access_token", value); }
    }

    public static E_SocialType SocialType
    {
        // Stored as the enum's integer value; 0 when absent.
        get { return (E_SocialType)ObscuredPrefs.GetInt("social_type", 0); }
        set { ObscuredPrefs.SetInt("social_type", (int)value); }
    }

    public static string Name
    {
        get { return ObscuredPrefs.GetString("network_user_name", null); }
        set { ObscuredPrefs.SetString("network_user_name", value); }
    }

    public static string PhotoUrl
    {
        get { return ObscuredPrefs.GetString("network_user_photo_url", null); }
        set { ObscuredPrefs.SetString("network_user_photo_url", value); }
    }

    /// <summary>
    /// Set false by the coin, infinite energy and boost setters and by Wipe; nothing in this class
    /// sets it true.
    /// </summary>
    public static bool IsSync
    {
        get { return ObscuredPrefs.GetInt("is_sync", 0) != 0; }
        set { ObscuredPrefs.SetInt("is_sync", value ? 1 : 0); }
    }

    /// <summary>
    /// Energy, LastDateEnergy, both spinner dates, IsPayer and SocialType are not reset here and
    /// keep their stored values. Each boost write clears IsSync on its own, and the final line
    /// leaves the data marked unsynced.
    /// </summary>
    public static void Wipe()
    {
        Player.Coins = 0;
        Player.IsEnergyInfinity = false;
        Player.EndDateEnergyInfinity = 0;
        Player.BoostSwap = 1;
        Player.BoostBreak = 1;
        Player.BoostRemove = 1;
        Player.BoostFind = 1;
        AdsController.IsShowAds = true;
        Player.IsPurchasedStarterPack = false;
        Player.IsRateApp = false;
        // Clears every gift type.
        for (int i = 0; i < (int)E_GiftType.Count; ++i)
        {
            // Covers the integer values 0 up to Count minus one, casting each one to the enum.
            Player.SetIsCollectGift((E_GiftType)i, false);
        }
        Player.Id = 0;
        // The strings are set to empty rather than deleted, so after a wipe these getters return
        // an empty string instead of their null default.
        Player.SessionKey = string.Empty;
        Player.AccessToken = string.Empty;
        Player.Name = string.Empty;
        Player.PhotoUrl = string.Empty;
        Player.IsSync = false;
    }
}
