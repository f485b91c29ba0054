/*
 * Chip data record that marks itself with the Parasite chip type.
 */
using System;

[Serializable]
public class ParasiteChipBase : ChipBase
{
    public ParasiteChipBase()
    {
        ChipType = E_ChipType.Parasite;
    }

    public override string ToString()
    {
        return string.Format("[ParasiteChipBase]");
    }
}
