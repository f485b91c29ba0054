/*
 * Defines daily quests and rotates the current one once per calendar day. Each DailyQuest carries
 * a type, localized text, a coin reward, a target Limit and a minimum level. Its progress lives in
 * one PlayerPrefs key shared by every instance. DailyQuestManager caches the current quest in a
 * static field and saves only its type in ObscuredPrefs; when the cache is empty, it rebuilds the
 * quest from that type through GetDailyQuest. ChangeDailyQuest draws random types until one is
 * defined and unlocked, then resets the progress and records today's date.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class DailyQuest
{
    public DailyQuest(E_DailyQuestType type, string description, int coins, int limit, int availableWithLevel)
    {
        Type = type;
        Description = description;
        Coins = coins;
        Limit = limit;
        AvailableWithLevel = availableWithLevel;
    }

    public E_DailyQuestType Type { get; protected set; }
    public string Description { get; protected set; }
    public int Coins { get; protected set; }
    public int Limit { get; private set; }
    public int AvailableWithLevel { get; private set; }

    public int Value
    {
        get
        {
            // The key does not depend on Type, so all quests read and write the same counter, and
            // switching quests carries the value over unless it is reset.
            return PlayerPrefs.GetInt("daily_quest_value", 0);
        }
        set
        {
            PlayerPrefs.SetInt("daily_quest_value", value);
        }
    }

    public bool IsComplete()
    {
        // Example: CollectScore, with a Limit of 1500, is complete once Value reaches 1500; at
        // 1499 it is not.
        if (Value >= Limit)
        {
            return true;
        }

        return false;
    }

    public override string ToString()
    {
        return string.Format("[DailyQuest: Type={0}, Description={1}, Coins={2}, Limit={3}, Value={4}, AvailableWithLevel={5}]", Type, Description, Coins, Limit, Value, AvailableWithLevel);
    }
}
public class DailyQuestManager : MonoBehaviour
{
    private static DailyQuest currDailyQuest;

    private static E_DailyQuestType CurrDailyQuestType
    {
        get
        {
            // With nothing stored, -1 is cast and passed on, and GetDailyQuest returns null for
            // any value outside its cases.
            return (E_DailyQuestType)ObscuredPrefs.GetInt("curr_daily_quest_type", -1);
        }
        set
        {
            ObscuredPrefs.SetInt("curr_daily_quest_type", (int)value);
        }
    }

    public static DailyQuest CurrDailyQuest
    {
        get
        {
            // A null result is not cached, so the lookup repeats on every read until a quest is
            // set.
            if (currDailyQuest == null)
            {
                currDailyQuest = GetDailyQuest(CurrDailyQuestType);
            }
            return currDailyQuest;
        }
        set
        {
            // Setting the property also persists the type, or None when the quest is cleared, so
            // the next session rebuilds the same quest.
            currDailyQuest = value;

            if (currDailyQuest != null)
            {
                CurrDailyQuestType = currDailyQuest.Type;
            }
            else
            {
                CurrDailyQuestType = E_DailyQuestType.None;
            }
        }
    }

    /// <summary>
    /// Last save time when quest was changed
    /// </summary>
    public static long LastDateCreateDailyQuest
    {
        get
        {
            // The default of 0 is the earliest DateTime, so the first call to ChangeDailyQuest
            // always picks a quest.
            return ObscuredPrefs.GetLong("last_date_create_daily_quest", 0);
        }
        set
        {
            ObscuredPrefs.SetLong("last_date_create_daily_quest", value);
        }
    }

    public static void ChangeDailyQuest()
    {
        // DateTime.Today is local midnight. Example: ticks stored at yesterday's midnight are
        // smaller, so a new quest is chosen, while a second call on the same day compares equal
        // and does nothing.
        if (DateTime.Today.Ticks > new DateTime(LastDateCreateDailyQuest).Ticks)
        {
            DailyQuestWindow.isShowDailyQuest = false;

            Level level = SingletonResources<LevelManager>.Instance.GetLastOpenLevel();

            while (true)
            {
                // Random.Range with ints excludes Count, so the draws cover 0 to Count−1; each
                // assignment also saves the drawn type.
                CurrDailyQuest = GetDailyQuest((E_DailyQuestType)UnityEngine.Random.Range(0, (int)E_DailyQuestType.Count));

                // The loop ends only when a drawn type yields a quest whose AvailableWithLevel
                // does not exceed the last open level's index.
                if (CurrDailyQuest != null && CurrDailyQuest.AvailableWithLevel <= level.index)
                {
                    break;
                }
            }
            // Resets the shared progress counter for the new quest.
            CurrDailyQuest.Value = 0;

            LastDateCreateDailyQuest = DateTime.Today.Ticks;
        }
    }

    public static DailyQuest GetDailyQuest(E_DailyQuestType dailyQuestType)
    {
        // Each call builds a new instance and reads the localized text anew. The arguments are
        // type, text, coins, Limit and AvailableWithLevel; for example, DeleteParasite pays 25
        // coins for a Limit of 10 and unlocks at level index 57.
        switch (dailyQuestType)
        {
            case E_DailyQuestType.CollectWords:
                return new DailyQuest(E_DailyQuestType.CollectWords, Localization.Instance.Get("DAILYQUEST_COLLECT_WORDS"), 25, 20, 1);
            case E_DailyQuestType.CollectWordsBig:
                return new DailyQuest(E_DailyQuestType.CollectWordsBig, Localization.Instance.Get("DAILYQUEST_COLLECT_WORDS_BIG"), 60, 50, 1);
            case E_DailyQuestType.DeleteParasite:
                return new DailyQuest(E_DailyQuestType.DeleteParasite, Localization.Instance.Get("DAILYQUEST_DELETE_PARASITE"), 25, 10, 57);
            case E_DailyQuestType.DeleteBlock:
                return new DailyQuest(E_DailyQuestType.DeleteBlock, Localization.Instance.Get("DAILYQUEST_DELETE_BLOCK"), 25, 7, 22);
            case E_DailyQuestType.CollectAnchor:
                return new DailyQuest(E_DailyQuestType.CollectAnchor, Localization.Instance.Get("DAILYQUEST_COLLECT_ANCHOR"), 25, 7, 18);
            case E_DailyQuestType.RemoveLocked:
                return new DailyQuest(E_DailyQuestType.RemoveLocked, Localization.Instance.Get("DAILYQUEST_REMOVE_LOCKED"), 25, 10, 23);
            case E_DailyQuestType.RemoveLockedBig:
                return new DailyQuest(E_DailyQuestType.RemoveLockedBig, Localization.Instance.Get("DAILYQUEST_REMOVE_LOCKED_BIG"), 60, 50, 23);
            case E_DailyQuestType.RemoveFreez:
                return new DailyQuest(E_DailyQuestType.RemoveFreez, Localization.Instance.Get("DAILYQUEST_REMOVE_FREEZ"), 25, 10, 25);
            case E_DailyQuestType.RemoveFreezBig:
                return new DailyQuest(E_DailyQuestType.RemoveFreezBig, Localization.Instance.Get("DAILYQUEST_REMOVE_FREEZ_BIG"), 60, 30, 25);
            case E_DailyQuestType.DeleteChips:
                return new DailyQuest(E_DailyQuestType.DeleteChips, Localization.Instance.Get("DAILYQUEST_DELETE_CHIPS"), 25, 200, 1);
            case E_DailyQuestType.CollectStars:
                return new DailyQuest(E_DailyQuestType.CollectStars, Localization.Instance.Get("DAILYQUEST_COLLECT_STARS"), 25, 10, 1);
            case E_DailyQuestType.CollectScore:
                return new DailyQuest(E_DailyQuestType.CollectScore, Localization.Instance.Get("DAILYQUEST_COLLECT_SCORE"), 25, 1500, 1);
            case E_DailyQuestType.InviteFriends:
                return new DailyQuest(E_DailyQuestType.InviteFriends, Localization.Instance.Get("DAILYQUEST_INVITE_FRIENDS"), 60, 3, 1);
            case E_DailyQuestType.DeleteBonus:
                return new DailyQuest(E_DailyQuestType.DeleteBonus, Localization.Instance.Get("DAILYQUEST_DELETE_BONUS"), 25, 15, 6);
            case E_DailyQuestType.DeleteBonusBig:
                return new DailyQuest(E_DailyQuestType.DeleteBonusBig, Localization.Instance.Get("DAILYQUEST_DELETE_BONUS_BIG"), 60, 30, 6);
            // Unlisted values, including None and Count, yield null.
            default:
                return null;
        }
    }
}
