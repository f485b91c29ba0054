/*
 * Chip data record that marks itself with the Anchor chip type.
 */
using System;

[Serializable]
public class AnchorChipBase : ChipBase
{
    public AnchorChipBase()
    {
        ChipType = E_ChipType.Anchor;
    }

    public override string ToString()
    {
        return string.Format("[AnchorChipBase]");
    }
}
