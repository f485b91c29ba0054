/*
 * Battery chip that cannot be selected, deleted, boosted or targeted, but can move. It shows one
 * of five sprites for its energy level, plus a numbered label. EnergyCount is clamped to 0–4 and
 * picks the sprite by that value, and Index is shown on the label one higher than stored.
 * Initialize must create the BatteryChipBase before calling the base, because the base's
 * SetNormalSprite reads the energy from it.
 */
using UnityEngine;

public class BatteryChipObject : ChipObject
{
    [SerializeField]
    private Sprite[] battarySprites = new Sprite[5];
    [SerializeField]
    private TextMesh indexTextMesh;

    private BatteryChipBase battaryChipBase;

    public int EnergyCount
    {
        get
        {
            return battaryChipBase.energyCount;
        }
        set
        {
            // Example: setting 7 stores 4 and setting -2 stores 0, which keeps the value a valid
            // index into the five battery sprites.
            battaryChipBase.energyCount = value;
            if (battaryChipBase.energyCount > 4)
            {
                battaryChipBase.energyCount = 4;
            }
            else if (battaryChipBase.energyCount < 0)
            {
                battaryChipBase.energyCount = 0;
            }

            SetNormalSprite();
        }
    }
    public int Index
    {
        get
        {
            return battaryChipBase.index;
        }
        set
        {
            battaryChipBase.index = value;
            // A stored index of 0 is displayed as "1".
            indexTextMesh.text = (battaryChipBase.index + 1).ToString();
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
        return true;
    }

    public override void Initialize()
    {
        // Assigned to both the shared ChipBase and the typed field, so the overrides can read
        // battery fields directly.
        ChipBase = battaryChipBase = new BatteryChipBase();

        base.Initialize();
    }

    public override void SetNormalSprite()
    {
        spriteRenderer.sprite = battarySprites[EnergyCount];
    }

    public override void PlayCreate()
    {
        base.PlayCreate();
    }

    public override void PlayDelete()
    {
        // The label is cleared before the delete animation, so no number remains on the
        // disappearing chip.
        indexTextMesh.text = null;

        base.PlayDelete();

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_BATTERY);
    }
}
