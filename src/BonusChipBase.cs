/*
 * Chip data record for a bonus chip, typed Bonus and carrying which bonus kind it holds.
 */
using System;

[Serializable]
public class BonusChipBase : ChipBase
{
    public E_BonusType bonusType;

    public BonusChipBase()
    {
        ChipType = E_ChipType.Bonus;
    }

    public override string ToString()
    {
        return string.Format("[BonusChipBase] bonusType:{0}", bonusType);
    }
}
