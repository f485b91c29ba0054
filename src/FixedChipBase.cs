/*
 * Chip data record that marks itself with the Fixed chip type.
 */
using System;

[Serializable]
public class FixedChipBase : ChipBase
{
    public FixedChipBase()
    {
        ChipType = E_ChipType.Fixed;
    }

    public override string ToString()
    {
        return string.Format("[FixedChipBase]");
    }
}
