/*
 * Holds one level's setup: its score and step values, star thresholds, rule, task and chip grid.
 * It also exposes per-level progress, read and written straight through PlayerPrefs under keys
 * built from the index. The gift type is computed from the index, and Clone gives play a copy with
 * its own chip array.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class Level
{
    /// <summary>
    /// ObscuredInt keeps the value encrypted in memory, which makes editing score and steps in
    /// memory harder.
    /// </summary>
    public ObscuredInt score;
    public ObscuredInt steps;
    public int index;
    public int scoreOneStar;
    public int scoreTwoStar;
    public int scoreThreeStar;
    public string hint = null;
    public LevelRule rule;
    public LevelTask task;
    public ChipBase[,] chips;

    /// <summary>
    /// The obsolete attribute has its error flag set to true, so any use fails to compile; read
    /// LevelGiftType instead.
    /// </summary>
    [Obsolete("use LevelGiftType", true)]
    public E_LevelGiftType levelGiftType;

    public Level(int index)
    {
        this.index = index;
    }

    public E_LevelGiftType LevelGiftType
    {
        get
        {
            // Only every tenth level gets a gift, and the value cycles through 1 to 4: index 10
            // gives 1, 40 gives 4 and 50 gives 1 again. Index 0 yields (0/10-1)%4+1 = 0, because
            // the C# remainder keeps the sign.
            if (index % 10 == 0)
            {
                return (E_LevelGiftType)((((index / 10) - 1) % 4) + 1);
            }
            else
                return E_LevelGiftType.None;
        }
    }
    /// <summary>
    /// Stored under level_bestscore_ plus the index and defaults to 0 when nothing is saved. A
    /// clone shares it, since the key depends only on the index.
    /// </summary>
    public int BestScore
    {
        get { return PlayerPrefs.GetInt("level_bestscore_" + index, 0); }
        set { PlayerPrefs.SetInt("level_bestscore_" + index, value); }
    }
    public int Stars
    {
        get { return PlayerPrefs.GetInt("level_stars_" + index, 0); }
        set { PlayerPrefs.SetInt("level_stars_" + index, value); }
    }
    public bool IsOpen
    {
        get { return PlayerPrefs.GetInt("level_open_" + index, 0) == 0 ? false : true; }
        set { PlayerPrefs.SetInt("level_open_" + index, value ? 1 : 0); }
    }
    public bool IsHintOpen
    {
        get { return PlayerPrefs.GetInt("level_hint_open_" + index, 0) == 0 ? false : true; }
        set { PlayerPrefs.SetInt("level_hint_open_" + index, value ? 1 : 0); }
    }
    public bool IsSync
    {
        get { return PlayerPrefs.GetInt("level_sync_" + index, 0) == 0 ? false : true; }
        set { PlayerPrefs.SetInt("level_sync_" + index, value ? 1 : 0); }
    }

    public Level Clone()
    {
        var level = new Level(index);
        level.score                     = score;                
        level.steps                     = steps;          
        level.scoreOneStar              = scoreOneStar;
        level.scoreTwoStar              = scoreTwoStar;
        level.scoreThreeStar            = scoreThreeStar;
        level.hint                      = hint;
        level.rule                      = rule;
        level.task                      = task;
        // The copy gets a fresh array, so replacing cells in it leaves the source untouched. The
        // source grid must be at least CELL_COL by CELL_ROW, or indexing throws.
        level.chips                     = new ChipBase[Grid.CELL_COL, Grid.CELL_ROW];

        for (int i = 0; i < Grid.CELL_COL; i++)
        {
            for (int j = 0; j < Grid.CELL_ROW; j++)
            {
                level.chips[i, j] = chips[i, j];
            }
        }

        return level;
    }

    public override string ToString()
    {
        return string.Format("[Level: index={0}, hint={1}, LevelGiftType={2}  BestScore={3}, Stars={4}, IsOpen={5}, IsHintOpen={6}, IsSync={7}]",
                                index,
                                hint,
                                LevelGiftType,
                                BestScore,
                                Stars,
                                IsOpen,
                                IsHintOpen,
                                IsSync);
    }
}
