/*
 * Bonus chip whose type selects both its animator controller and its sprite by the enum's integer
 * value; its creation and deletion play sounds specific to the type. It can be selected only in
 * Normal status. It can be deleted, swapped, removed, parasited and targeted by bonuses, but not
 * broken, found or side-targeted. Initialize installs the BonusChipBase before the base setup, so
 * the first sprite comes from whatever type the new base holds.
 */
using UnityEngine;

public class BonusChipObject : ChipObject
{
    [SerializeField]
    private Sprite[] bonusSprites = new Sprite[3];
    [SerializeField]
    private RuntimeAnimatorController[] animatorControllers = new RuntimeAnimatorController[3];

    private BonusChipBase bonusChipBase;

    public E_BonusType BonusType
    {
        get
        {
            return bonusChipBase.bonusType;
        }
        set
        {
            bonusChipBase.bonusType = value;

            // Both arrays are indexed by the enum value, so each needs an entry for every bonus
            // type that can be assigned.
            animator.runtimeAnimatorController = animatorControllers[(int)bonusChipBase.bonusType];
            SetNormalSprite();
        }
    }

    public override bool CanSelected()
    {
        // Any other status, such as Target or Removed, makes the chip unselectable.
        return ChipStatus == E_ChipStatus.Normal;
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
        return true;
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
        ChipBase = bonusChipBase = new BonusChipBase();

        base.Initialize();
    }

    public override void SetNormalSprite()
    {
        spriteRenderer.sprite = bonusSprites[(int)bonusChipBase.bonusType];
    }

    public override void PlayCreate()
    {
        base.PlayCreate();

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_BONUS_CREATE);
    }

    public override void PlayDelete()
    {
        base.PlayDelete();

        // Any type other than these three plays no delete sound.
        switch (BonusType)
        {
            case E_BonusType.Bomb:
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_BONUS_BOMB);
                break;
            case E_BonusType.Row:
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_BONUS_ROW);
                break;
            case E_BonusType.Firework:
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_BONUS_FIREWORK);
                break;
        }
    }
}
