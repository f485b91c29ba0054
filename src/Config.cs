using UnityEngine;

/// <summary>
/// Game constants. SOUND_* are Resources paths of AudioClips; MUSIC_* are AudioClip names in the
/// "common" asset bundle.
/// </summary>
public static class Config
{
    /// <summary>
    /// Level-editor mode: plays the editor level, never saves, no music, voices or message windows.
    /// </summary>
    public const bool IS_EDITOR = false;

    /// <summary>
    /// The level from which each boost can be used, indexed by E_BoostType (Swap, Break, Remove,
    /// Find). Index 4 is the level from which the Find-for-a-video offer may appear.
    /// </summary>
    public static readonly int[] AVAILABLE_WITH_LEVEL_BOOSTERS = { 5, 26, 22, 21, 22 };

    public static readonly string[] MUSIC_GAME = { "Music_Game_1", "Music_Game_2" };
    public const string MUSIC_MENU = "Music_Menu";
    public const string MUSIC_CARTOON = "Music_Cartoon";

    public const string SOUND_CLICK_1 = "Sounds/Click_1";
    public const string SOUND_CLICK_2 = "Sounds/Click_2";
    public const string SOUND_SELECT_1 = "Sounds/Select_1";
    public const string SOUND_MATCH_3 = "Sounds/Match_3";
    public const string SOUND_MATCH_5 = "Sounds/Match_5";
    public const string SOUND_FALSE = "Sounds/False";
    public const string SOUND_WIN = "Sounds/Win";
    public const string SOUND_WINDOW_WIN = "Sounds/Window_Win";
    public const string SOUND_WINDOW_LOSS = "Sounds/Window_Loss";
    public const string SOUND_BONUS_CREATE = "Sounds/Bonus_Create";
    public const string SOUND_BONUS_BOMB = "Sounds/Bonus_Bomb";
    public const string SOUND_BONUS_ROW = "Sounds/Bonus_Row";
    public const string SOUND_BONUS_FIREWORK = "Sounds/Bonus_Firework";
    public const string SOUND_BOOST_SWAP = "Sounds/Boost_Swap";
    public const string SOUND_CHAIN = "Sounds/Chain";
    public const string SOUND_KEY = "Sounds/Key";
    public const string SOUND_BATTERY = "Sounds/Battery";
    public const string SOUND_ENERGY = "Sounds/Energy";
    public const string SOUND_DEGREE_FREEZE = "Sounds/Degree_Freeze";
    public const string SOUND_DEGREE_LOCKED = "Sounds/Degree_Locked";
    public const string SOUND_PARASITE_CREATE = "Sounds/Parasite_Create";
    public const string SOUND_PARASITE_DELETE = "Sounds/Parasite_Delete";
    public const string SOUND_SHOP_SHOW = "Sounds/Shop_Show";
    public const string SOUND_SPINNER = "Sounds/Spinner";
    public const string SOUND_SPINNER_REWARD = "Sounds/Spinner_Reward";

    public static readonly string[] SOUND_BULETS = { "Sounds/Bulet_1", "Sounds/Bulet_2", "Sounds/Bulet_3" };
    public static readonly string[] SOUND_DELETES = { "Sounds/Delete_1", "Sounds/Delete_2", "Sounds/Delete_3" };
    /// <summary>
    /// One sound per star, in star order.
    /// </summary>
    public static readonly string[] SOUND_STARS = { "Sounds/Star_1", "Sounds/Star_2", "Sounds/Star_3" };

    /// <summary>
    /// Letter tints: a selection that is no word, a word shorter than 5 letters, a word of 5 or
    /// more, and the word shown by the Find boost.
    /// </summary>
    public static readonly Color COLOR_LETTER_SELECT = new Color(1f, 0.92f, 0.6f, 1f);
    public static readonly Color COLOR_LETTER_ACTIVE = new Color(0.6f, 1f, 0.6f, 1f);
    public static readonly Color COLOR_LETTER_ACTIVE2 = new Color(1f, 0.8f, 0.3f, 1f);
    public static readonly Color COLOR_LETTER_FIND = new Color(0.6f, 0.85f, 1f, 1f);

    public static readonly Color COLOR_RED = new Color(0.9f, 0.25f, 0.25f, 1f);
    public static readonly Color COLOR_GREEN = new Color(0.3f, 0.75f, 0.3f, 1f);
    public static readonly Color COLOR_GRAY = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static readonly Color COLOR_WHITESMOKE = new Color(0.96f, 0.96f, 0.96f, 1f);
}
