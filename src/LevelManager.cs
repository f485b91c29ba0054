/*
 * Keeps the game's levels and worlds as a persistent singleton, answers lookups by 1-based level
 * and world index, and decides when the next level or world unlocks. Awake keeps the first three
 * serialized worlds, and Init then builds one Level per index up to the last world's
 * lastLevelIndex, so every lookup relies on Awake having run. Progress counters such as the
 * current level index live in PlayerPrefs. Level content is deserialized either from an asset
 * bundle or, for the editor, from a per-language file under streaming assets.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using AssetBundles;

public class LevelManager : SingletonResources<LevelManager>
{
    /// <summary>
    /// Expected in ascending level order, because GetWorldByLevel returns the first world whose
    /// lastLevelIndex covers a level.
    /// </summary>
    [SerializeField]
    private World[] worlds;
    /// <summary>
    /// Slot i holds level number i + 1.
    /// </summary>
    private Level[] levels;

    public int CurrLevelIndex
    {
        // Returns 1 when the key has never been written.
        get { return PlayerPrefs.GetInt("curr_level_index", 1); }
        set { PlayerPrefs.SetInt("curr_level_index", value); }
    }

    public int EditorLevelIndex
    {
        get { return PlayerPrefs.GetInt("editor_level_index", 1); }
        set { PlayerPrefs.SetInt("editor_level_index", value); }
    }

    public E_LevelGiftType LevelGiftType
    {
        // An unset key reads as 0 and is cast to the enum.
        get { return (E_LevelGiftType)PlayerPrefs.GetInt("level_gift_type"); }
        set { PlayerPrefs.SetInt("level_gift_type", (int)value); }
    }

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);

        // Keeps only the first three worlds; Array.Copy copies temp.Length entries from the
        // serialized array.
        World[] temp = new World[3];
        Array.Copy(worlds, temp, temp.Length);
        worlds = temp;

        Init();
    }

    private void Init()
    {
        // The length comes from the last world, so worlds ending at 30, 60 and 90 give levels 1 to
        // 90.
        levels = new Level[worlds[worlds.Length - 1].lastLevelIndex];

        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = new Level(i + 1);
        }      

        // A closed level 1 means no progress has been recorded yet, so Wipe resets everything and
        // opens level 1.
        if (!GetLevel(1).IsOpen)
        {
            Wipe();
        }
    }

    public Level LoadLevel(int levelIndex)
    {
        // The asset is named by the level number as text, for example "12", inside the
        // "localization" bundle.
        TextAsset textAsset = BundleManager.Instance.GetAsset<TextAsset>("localization", levelIndex.ToString());
        return FileManager.Deserialize<Level>(textAsset.bytes);
    }

    public Level LoadEditorLevel(int levelIndex)
    {
        return FileManager.Deserialize<Level>(GetEditorLevelPath(levelIndex));
    }

    public void SaveLevel(Level level, bool isEditor = false)
    {
        if (isEditor)
        {
            // The path includes the current language, so each language keeps its own copy of a
            // level.
            FileManager.Serialize(level, GetEditorLevelPath(level.index));
        }
        else
        {
            // Only editor levels are ever written; other levels are left unchanged.
            Debug.LogWarning("Level file is not saved");
        }
    }

    public string GetEditorLevelPath(int levelIndex)
    {
        return Application.streamingAssetsPath + "/levels/" + Localization.Instance.Language.ToString().ToLower() + "/" + levelIndex + ".bytes";
    }

    public Level GetLevel(int levelIndex)
    {
        // Out-of-range indexes such as 0 or Length + 1 return null instead of throwing.
        if (levelIndex > 0 && levelIndex <= levels.Length)
        {
            return levels[levelIndex - 1];
        }

        return null;
    }

    public int GetLevelCount()
    {
        return levels.Length;
    }

    public Level GetLastOpenLevel()
    {
        // Assumes open levels form an unbroken run from level 1 and returns the one just before
        // the first closed level.
        for (int i = 0; i < levels.Length; i++)
        {
            if (!levels[i].IsOpen)
                return levels[i - 1];
        }
        // Every level open, so the last level is the last open one.
        return levels[levels.Length - 1];
    }

    public void OpenNextLevel()
    {
        var level = GetLastOpenLevel();

        // The next level unlocks only after the last open level has earned at least one star.
        if (level.Stars == 0)
            return;

        if (level.index == GetLevelCount())
            return;

        World currWorld = GetWorldByLevel(level.index);
        // Crossing into a paid world is stopped here, so that world's first level stays closed.
        if (level.index == currWorld.lastLevelIndex)
        {
            World nextWorld = GetWorld(currWorld.index + 1);
            if (nextWorld.isPaid)
                return;
        }

        var nextLevel = GetLevel(level.index + 1);
        nextLevel.IsOpen = true;
        // Saves at once so the unlock survives an unexpected exit.
        PlayerPrefs.Save();
    }

    public World[] GetWorlds()
    {
        return worlds;
    }

    public int GetWorldCount()
    {
        return worlds.Length;
    }

    public World GetWorld(int worldIndex)
    {
        // worldIndex must be between 1 and the world count.
        return worlds[worldIndex - 1];
    }

    public World GetWorldByLevel(int levelIndex)
    {
        for (int i = 0; i < worlds.Length; i++)
        {
            // With worlds ending at 30, 60 and 90, level 45 returns the second world; a level past
            // 90 returns null.
            if (levelIndex <= worlds[i].lastLevelIndex)
                return worlds[i];
        }
        return null;
    }

    public bool IsOpenWorld(int worldIndex)
    {
        if (worldIndex < 1 || worldIndex > GetWorldCount())
            return false;

        // A world counts as open when its first level is open and, after world 1, the previous
        // world's last level is open with at least one star.
        Level temp = GetLevel(GetWorld(worldIndex).firstLevelIndex);
        if (temp.IsOpen)
        {
            if (worldIndex > 1)
            {
                temp = GetLevel(GetWorld(worldIndex - 1).lastLevelIndex);
                if (temp.IsOpen && temp.Stars > 0)
                    return true;
            }
            else
                return true;
        }

        return false;
    }

    public bool IsPurchasedWorld(int worldIndex)
    {
        if (worldIndex < 1 || worldIndex > GetWorldCount())
            return false;

        // Purchase is judged only by whether the world's first level is open.
        if (GetLevel(GetWorld(worldIndex).firstLevelIndex).IsOpen)
            return true;

        return false;
    }

    public Level[] GetLevelsByWorld(int worldIndex)
    {
        World world = GetWorld(worldIndex);
        // The range is inclusive, so levels 31 to 60 give 30 entries.
        Level[] levels = new Level[world.lastLevelIndex - world.firstLevelIndex + 1];

        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = GetLevel(world.firstLevelIndex + i);
        }

        return levels;
    }

    public void Wipe()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].Stars = 0;
            levels[i].BestScore = 0;
            levels[i].IsOpen = false;
            levels[i].IsSync = false;
        }

        // After a reset, only level 1 is open and it becomes the current level.
        CurrLevelIndex = 1; 
        GetLevel(CurrLevelIndex).IsOpen = true;
    }
}
