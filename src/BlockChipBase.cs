/*
 * Chip data record that marks itself with the Block chip type.
 */
using System;

[Serializable]
public class BlockChipBase : ChipBase
{
    public BlockChipBase()
    {
        ChipType = E_ChipType.Block;
    }

    public override string ToString()
    {
        return string.Format("[BlockChipBase]");
    }
}
