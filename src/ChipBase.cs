/*
 * Root of chip data; each shown subclass sets the protected ChipType in its constructor.
 */
using System;

[Serializable]
public class ChipBase
{
    public E_ChipType ChipType { get; protected set; }

    public ChipBase()
    {
    }

    public override string ToString()
    {
        return string.Format("[ChipBase: ChipType={0}]", ChipType);
    }
}
