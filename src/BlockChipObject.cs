/*
 * Block chip that can move but cannot be selected or deleted by a normal match. It can be removed
 * by bonuses and by the swap and remove boosts, and it can be a bonus target. Initialize installs
 * a BlockChipBase before the base setup, and deletion plays a random sound.
 */
using UnityEngine;

public class BlockChipObject : ChipObject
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
        return true;
    }

    public override bool CanSwapBoost()
    {
        return true;
    }

    public override bool CanBreakBoost()
    {
        return false;
    }

    public override bool CanRemoveBoost()
    {
        return true;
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
        return true;
    }

    public override bool CanMove()
    {
        return true;
    }

    public override void Initialize()
    {
        ChipBase = new BlockChipBase();

        base.Initialize();
    }

    public override void PlayDelete()
    {
        base.PlayDelete();

        // Random.Range with int arguments excludes the upper bound, so the index stays within
        // SOUND_DELETES.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_DELETES[Random.Range(0, Config.SOUND_DELETES.Length)]);
    }
}
