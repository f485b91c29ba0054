/*
 * Serializable battery chip data holding an index and an energy count, with declared energy bounds
 * of 0 to 4.
 */
using System;

[Serializable]
public class BatteryChipBase : ChipBase
{
    public const int ENERGY_COUNT_MIN = 0;
    public const int ENERGY_COUNT_MAX = 4;

    public int index;
    public int energyCount;

    public BatteryChipBase()
    {
        ChipType = E_ChipType.Battery;
    }

    public override string ToString()
    {
        return string.Format("[BatteryChipBase] index:{0}, energyCount:{1}", index, energyCount);
    }
}
