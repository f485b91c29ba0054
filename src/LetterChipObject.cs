/*
 * Letter chip that shows a letter sprite plus up to five overlay layers: word-length limit,
 * freeze, lock, energy and flower. Each setter writes the value to LetterChipBase and shows or
 * hides the matching layer; an out-of-range value is stored as 0 and its layer is hidden. The
 * capability checks are derived from the lock degree, freeze degree and flower flag, so changing
 * those properties changes what matches and boosts can do with the chip. Initialize resets every
 * property, picks the letter sprite set for the current language and then runs the base setup. The
 * color methods tint the letter during word selection.
 */
using UnityEngine;

public class LetterChipObject : ChipObject
{
    /// <summary>
    /// These values index into both layerSpriteRenderers and layerGameObjects, so the serialized
    /// arrays must follow this order; Count is the number of layers.
    /// </summary>
    private enum E_LayerID
    {
        Limit,
        Freeze,
        Locked,

        Energy,
        Flower,

        Count,
    }

    [SerializeField]
    private GameObject animationFreezeDeletePrefab;
    [SerializeField]
    private GameObject animationLockedDeletePrefab;
    [SerializeField]
    private GameObject animationFlowerDeletePrefab;

    /// <summary>
    /// Assigned in Initialize from the Russian or English set, according to the language.
    /// </summary>
    private Sprite[] letterSprites;
    [SerializeField]
    private Sprite[] letterRussianSprites;
    [SerializeField]
    private Sprite[] letterEnglishSprites;

    [SerializeField]
    private Sprite[] letterLimitSprites;
    [SerializeField]
    private Sprite[] freezeDegreeSprites;
    [SerializeField]
    private Sprite[] lockedSprite;
    [SerializeField]
    private Sprite letterNoneSprite;

    [SerializeField]
    private TextMesh flowerIndexTextMesh;

    [SerializeField]
    private SpriteRenderer[] layerSpriteRenderers;
    [SerializeField]
    private GameObject[] layerGameObjects;

    private LetterChipBase letterChipBase;

    public int LetterId
    {
        get
        {
            return letterChipBase.letterId;
        }
        set
        {
            // Any value outside the current sprite set becomes -1, which SetNormalSprite shows as
            // the blank letter sprite.
            if (value >= 0 && value < letterSprites.Length)
            {
                letterChipBase.letterId = value;
            }
            else
            {
                letterChipBase.letterId = -1;
            }

            SetNormalSprite();
        }
    }
    public int LetterLimit
    {
        get
        {
            return letterChipBase.letterLimit;
        }
        set
        {
            // Valid limits are 4 to 6, mapped to letterLimitSprites[0..2]. For example, 5 shows
            // index 1, while 3 or 7 store 0 and hide the layer.
            if (value < 4 || value > 6)
            {
                layerGameObjects[(int)E_LayerID.Limit].SetActive(false);
                letterChipBase.letterLimit = 0;
                layerSpriteRenderers[(int)E_LayerID.Limit].sprite = null;
            }
            else
            {
                layerGameObjects[(int)E_LayerID.Limit].SetActive(true);
                letterChipBase.letterLimit = value;
                layerSpriteRenderers[(int)E_LayerID.Limit].sprite = letterLimitSprites[letterChipBase.letterLimit - 4];
            }
        }
    }
    public int FreezeDegree
    {
        get
        {
            return letterChipBase.freezeDegree;
        }
        set
        {
            // Degrees 1 to 4 map to freezeDegreeSprites[0..3]; for example, 3 shows index 2. Any
            // other value clears the freeze.
            if (value < 1 || value > 4)
            {
                layerGameObjects[(int)E_LayerID.Freeze].SetActive(false);
                letterChipBase.freezeDegree = 0;
                layerSpriteRenderers[(int)E_LayerID.Freeze].sprite = null;
            }
            else
            {
                layerGameObjects[(int)E_LayerID.Freeze].SetActive(true);
                letterChipBase.freezeDegree = value;
                layerSpriteRenderers[(int)E_LayerID.Freeze].sprite = freezeDegreeSprites[letterChipBase.freezeDegree - 1];
            }
        }
    }
    public int LockedDegree
    {
        get
        {
            return letterChipBase.lockedDegree;
        }
        set
        {
            // Same 1 to 4 range as the freeze, mapped to lockedSprite[0..3]; 0 means unlocked.
            if (value < 1 || value > 4)
            {
                layerGameObjects[(int)E_LayerID.Locked].SetActive(false);
                letterChipBase.lockedDegree = 0;
                layerSpriteRenderers[(int)E_LayerID.Locked].sprite = null;
            }
            else
            {
                layerGameObjects[(int)E_LayerID.Locked].SetActive(true);
                letterChipBase.lockedDegree = value;
                layerSpriteRenderers[(int)E_LayerID.Locked].sprite = lockedSprite[letterChipBase.lockedDegree - 1];
            }
        }
    }

    public bool Energy
    {
        get
        {
            return letterChipBase.energy;
        }
        set
        {
            // Energy and flower only toggle their layer objects; their sprites are not changed
            // here.
            letterChipBase.energy = value;

            if (value)
            {
                layerGameObjects[(int)E_LayerID.Energy].SetActive(true);
            }
            else
            {
                layerGameObjects[(int)E_LayerID.Energy].SetActive(false);
            }
        }
    }
    public bool Flower
    {
        get
        {
            return letterChipBase.flower;
        }
        set
        {
            letterChipBase.flower = value;

            if (value)
            {
                layerGameObjects[(int)E_LayerID.Flower].SetActive(true);
            }
            else
            {
                layerGameObjects[(int)E_LayerID.Flower].SetActive(false);
            }
        }
    }
    public int FlowerIndex
    {
        get
        {
            return letterChipBase.flowerIndex;
        }
        set
        {
            letterChipBase.flowerIndex = value;
            // A stored index of 0 is displayed as "1".
            flowerIndexTextMesh.text = (letterChipBase.flowerIndex + 1).ToString();
        }
    }

    public override E_ChipStatus ChipStatus
    {
        get
        {
            return base.ChipStatus;
        }
        set
        {
            base.ChipStatus = value;

            // Only Normal and Removed restore the white tint; other statuses keep the color set by
            // SetSituation or SetFind.
            if (base.ChipStatus == E_ChipStatus.Normal || base.ChipStatus == E_ChipStatus.Removed)
            {
                spriteRenderer.color = Color.white;
            }
        }
    }

    public override bool CanSelected()
    {
        // A frozen letter can still be selected, but a lock or a flower prevents it.
        if (ChipStatus == E_ChipStatus.Normal && letterChipBase.lockedDegree == 0 && letterChipBase.flower == false)
        {
            return true;
        }
        else
            return false;
    }

    public override bool CanDeleted()
    {
        // Any freeze, lock or flower blocks deletion by a match, by a bonus and by parasites
        // alike.
        if (letterChipBase.lockedDegree == 0 && letterChipBase.freezeDegree == 0 && letterChipBase.flower == false)
        {
            return true;
        }
        else
            return false;
    }

    public override bool CanDeletedWithBonus()
    {
        if (letterChipBase.lockedDegree == 0 && letterChipBase.freezeDegree == 0 && letterChipBase.flower == false)
        {
            return true;
        }
        else
            return false;
    }

    public override bool CanSwapBoost()
    {
        if (letterChipBase.flower == true)
        {
            return false;
        }
        else
            return true;
    }

    public override bool CanBreakBoost()
    {
        // The break boost applies only to a letter that is frozen or locked; the flower is not
        // considered.
        if (letterChipBase.lockedDegree > 0 || letterChipBase.freezeDegree > 0)
        {
            return true;
        }
        else
            return false;
    }

    public override bool CanRemoveBoost()
    {
        if (letterChipBase.flower == true)
        {
            return false;
        }
        else
            return true;
    }

    public override bool CanFindBoost()
    {
        // Unlike deletion, freezing does not exclude a letter from the find boost, but a lock or a
        // flower does.
        if (letterChipBase.lockedDegree > 0 || letterChipBase.flower == true)
        {
            return false;
        }
        else
            return true;
    }

    public override bool CanParasited()
    {
        if (letterChipBase.lockedDegree == 0 && letterChipBase.freezeDegree == 0 && letterChipBase.flower == false)
        {
            return true;
        }
        else
            return false;
    }

    public override bool CanTargetSide()
    {
        // Side targeting needs a lock and no flower.
        if (letterChipBase.lockedDegree > 0 && letterChipBase.flower == false)
        {
            return true;
        }
        else
            return false;
    }

    public override bool CanTargetBonus()
    {
        if (letterChipBase.flower == false)
        {
            return true;
        }
        else
            return false;
    }

    public override bool CanMove()
    {
        return true;
    }

    public override void Initialize()
    {
        ChipBase = letterChipBase = new LetterChipBase();

        // -1 fails the first range test, so the length of letterSprites is not read before the
        // language switch below assigns it.
        LetterId = -1;
        LetterLimit = 0;
        FreezeDegree = 0;
        LockedDegree = 0;
        Energy = false;
        Flower = false;

        // French reuses the English sprites; for any other language, letterSprites keeps its
        // previous value.
        switch (Localization.Instance.Language)
        {
            case SystemLanguage.Russian:
                letterSprites = letterRussianSprites;
                break;
            case SystemLanguage.English:
            case SystemLanguage.French:
                letterSprites = letterEnglishSprites;
                break;
        }

        // The base call runs SetNormalSprite and sets Normal status, which also restores the white
        // tint.
        base.Initialize();
    }

    public override void SetNormalSprite()
    {
        if (letterChipBase.letterId == -1)
        {
            spriteRenderer.sprite = letterNoneSprite;
        }
        else
        {
            spriteRenderer.sprite = letterSprites[letterChipBase.letterId];
        }
    }

    public void SetSituation(int letterCount, bool isWordContains)
    {
        if (isWordContains)
        {
            // Example: a four-letter selection that forms a word gets COLOR_LETTER_ACTIVE, one of
            // five or more letters gets COLOR_LETTER_ACTIVE2, and a selection that is not a word
            // gets COLOR_LETTER_SELECT.
            if (letterCount >= 5)
            {
                spriteRenderer.color = Config.COLOR_LETTER_ACTIVE2;
            }
            else
            {
                spriteRenderer.color = Config.COLOR_LETTER_ACTIVE;
            }
        }
        else
        {
            spriteRenderer.color = Config.COLOR_LETTER_SELECT;
        }
    }

    public void SetFind()
    {
        spriteRenderer.color = Config.COLOR_LETTER_FIND;
    }

    public override void PlayDelete()
    {
        base.PlayDelete();

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_DELETES[Random.Range(0, Config.SOUND_DELETES.Length)]);

        // The limit and energy overlays are hidden for the delete animation; the freeze, lock and
        // flower layers are left as they are.
        layerGameObjects[(int)E_LayerID.Limit].SetActive(false);
        layerGameObjects[(int)E_LayerID.Energy].SetActive(false);
    }

    public void PlayFreezeDelete()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_DEGREE_FREEZE);
        // Setting Normal status also resets the tint to white; the freeze degree itself is not
        // changed here.
        ChipStatus = E_ChipStatus.Normal;
        ObjectPool.Spawn(animationFreezeDeletePrefab, layerGameObjects[(int)E_LayerID.Freeze].transform.position, Quaternion.Euler(0f, 180f, 0f));
    }

    public void PlayLockedDelete()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_DEGREE_LOCKED);
        ChipStatus = E_ChipStatus.Normal;
        // Spawned at the lock layer's position and turned 180 degrees around Y, like the freeze
        // effect.
        ObjectPool.Spawn(animationLockedDeletePrefab, layerGameObjects[(int)E_LayerID.Locked].transform.position, Quaternion.Euler(0f, 180f, 0f));
    }

    public void PlayFlowerDelete()
    {
        // Uses the same sound as the lock removal, and spawns its effect without rotation.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_DEGREE_LOCKED);
        ChipStatus = E_ChipStatus.Normal;
        ObjectPool.Spawn(animationFlowerDeletePrefab, layerGameObjects[(int)E_LayerID.Flower].transform.position);
    }
}
