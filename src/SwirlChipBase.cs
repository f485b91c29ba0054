/*
 * Swirl chip data with a wait step count, declared between 1 and 5, and a current wait step value.
 */
using System;

[Serializable]
public class SwirlChipBase : ChipBase
{
    public const int WAIT_STEP_MIN = 1;
    public const int WAIT_STEP_MAX = 5;

    public int waitStep = 0;
    public int currWaitStep = 0;

    public SwirlChipBase()
    {
        ChipType = E_ChipType.Swirl;
    }

    public override string ToString()
    {
        return string.Format("[SwirlChipBase] waitCount:{0} currWaitStep:{1}", waitStep, currWaitStep);
    }
}
