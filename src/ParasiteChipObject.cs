/*
 * Parasite chip that can move and can be deleted by matches or bonuses. It can be swapped or
 * removed by boosts and targeted from the side or by bonuses, but cannot be selected, broken,
 * found or parasited itself. Initialize installs a ParasiteChipBase before the base setup.
 * Creation and deletion each play their own sound after the base animation starts.
 */
using UnityEngine;

public class ParasiteChipObject : ChipObject
{
    public override bool CanSelected()
    {
        return false;
    }

    public override bool CanDeleted()
    {
        return true;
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
        return true;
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
        ChipBase = new ParasiteChipBase();

        base.Initialize();
    }

    public override void PlayCreate()
    {
        base.PlayCreate();

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_PARASITE_CREATE);
    }

    public override void PlayDelete()
    {
        base.PlayDelete();

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_PARASITE_DELETE);
    }
}
