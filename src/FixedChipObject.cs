/*
 * Fixed chip that refuses every capability, including moving, so it stays in place and cannot be
 * selected, deleted, boosted, parasited or targeted. Initialize installs a FixedChipBase before
 * the base setup.
 */
using UnityEngine;

public class FixedChipObject : ChipObject
{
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
        // Unlike the battery, block, bonus, letter and parasite chips, this one reports that it
        // cannot move.
        return false;
    }

    public override void Initialize()
    {
        ChipBase = new FixedChipBase();

        base.Initialize();
    }
}
