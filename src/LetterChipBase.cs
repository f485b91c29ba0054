/*
 * Serializable letter chip data: letter id, letter limit, freeze and lock degrees, and energy and
 * flower flags, plus declared bounds for those values.
 */
using System;

[Serializable]
public class LetterChipBase : ChipBase
{
    public const int LETTER_LIMIT_MIN = 4;
    public const int LETTER_LIMIT_MAX = 6;

    public const int FREEZ_DEGREE_MIN = 1;
    public const int FREEZ_DEGREE_MAX = 4;

    public const int LOCKED_DEGREE_MIN = 1;
    public const int LOCKED_DEGREE_MAX = 4;

    /// <summary>
    /// Declared minimum for flower letters; nothing in this class checks flower or flowerIndex
    /// against it.
    /// </summary>
    public const int FLOWER_LETTER_MIN = 6;

    public int letterLimit = 0;
    public int freezeDegree = 0;
    public int lockedDegree = 0;
    public bool energy = false;
    public bool flower = false;
    public int flowerIndex = 0;

    /// <summary>
    /// Defaults to -1, unlike the other numeric fields, which default to 0.
    /// </summary>
    public int letterId = -1;

    public LetterChipBase()
    {
        ChipType = E_ChipType.Letter;
    }

    public override string ToString()
    {
        return string.Format("[LetterChipBase] letterId:{0}, letterLimit:{1}, freezeDegree:{2}, lockedDegree:{3}, energy:{4}", this.letterId, this.letterLimit, this.freezeDegree, this.lockedDegree, this.energy);
    }
}
