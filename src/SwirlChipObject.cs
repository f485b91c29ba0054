/*
 * Swirl chip that refuses every capability, including moving, and shows a countdown on its label.
 * Setting WaitStep clamps it to the SwirlChipBase minimum and maximum and restarts CurrWaitStep
 * from it. CurrWaitStep can also be set on its own, which only updates the label.
 */
using UnityEngine;

public class SwirlChipObject : ChipObject
{
    [SerializeField]
    private TextMesh waitTextMesh;

    private SwirlChipBase swirlChipBase;

    public int WaitStep
    {
        get
        {
            return swirlChipBase.waitStep;
        }
        set
        {
            swirlChipBase.waitStep = value;
            // Example: a value above WAIT_STEP_MAX is stored as the maximum, and the countdown and
            // label restart from that stored value.
            if (swirlChipBase.waitStep > SwirlChipBase.WAIT_STEP_MAX)
            {
                swirlChipBase.waitStep = SwirlChipBase.WAIT_STEP_MAX;
            }
            else if (swirlChipBase.waitStep < SwirlChipBase.WAIT_STEP_MIN)
            {
                swirlChipBase.waitStep = SwirlChipBase.WAIT_STEP_MIN;
            }

            CurrWaitStep = swirlChipBase.waitStep;
        }
    }
    public int CurrWaitStep
    {
        get
        {
            return swirlChipBase.currWaitStep;
        }
        set
        {
            // There is no clamping here, so the label shows whatever value is set.
            swirlChipBase.currWaitStep = value;
            waitTextMesh.text = swirlChipBase.currWaitStep.ToString();
        }
    }

    public override bool CanSelected()
    {
        return false;
    }

    public override bool CanDeleted()
    {
        return false;
    }

    public override bool CanDeletedWithBonus()
    {
        return false;
    }

    public override bool CanSwapBoost()
    {
        return false;
    }

    public override bool CanBreakBoost()
    {
        return false;
    }

    public override bool CanRemoveBoost()
    {
        return false;
    }

    public override bool CanFindBoost()
    {
        return false;
    }

    public override bool CanParasited()
    {
        return false;
    }

    public override bool CanTargetSide()
    {
        return false;
    }

    public override bool CanTargetBonus()
    {
        return false;
    }

    public override bool CanMove()
    {
        return false;
    }

    public override void Initialize()
    {
        ChipBase = swirlChipBase = new SwirlChipBase();

        base.Initialize();

        // The base setup disables the animator; re-enabling it here keeps this chip's animator
        // running after initialization, unlike the other chip types.
        animator.enabled = true;
    }
}
