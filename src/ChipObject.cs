/*
 * Abstract base for board chips. Each subclass answers the capability queries and, in its
 * Initialize, assigns ChipBase before calling this Initialize. The shared setup disables the
 * animator, sets Normal status, zeroes the motion factors and restores the normal sprite.
 * PlayCreate and PlayDelete restart the animator on their states. The end handlers either stop the
 * animator again or return the object to ObjectPool instead of destroying it.
 */
using UnityEngine;

public abstract class ChipObject : BaseMonoBehaviour
{
    [SerializeField]
    protected Animator animator;
    [SerializeField]
    protected SpriteRenderer spriteRenderer;
    [SerializeField]
    protected GameObject targetGameObject;
    [SerializeField]
    protected Sprite normalSprite;

    protected E_ChipStatus chipStatus;
    public abstract bool CanSelected();
    public abstract bool CanDeleted();
    public abstract bool CanDeletedWithBonus();
    public abstract bool CanSwapBoost();
    public abstract bool CanBreakBoost();
    public abstract bool CanRemoveBoost();
    public abstract bool CanFindBoost();
    public abstract bool CanParasited();
    public abstract bool CanTargetSide();
    public abstract bool CanTargetBonus();
    public abstract bool CanMove();

    /// <summary>
    /// The state hashes are computed once, so Play does not look the names up on every call.
    /// </summary>
    protected int createHash = Animator.StringToHash("CreateAnimation");
    protected int deleteHash = Animator.StringToHash("DeleteAnimation");

    public ChipBase ChipBase { get; protected set; }

    public E_ChipType ChipType
    {
        get
        {
            return ChipBase.ChipType;
        }
    }
    public virtual E_ChipStatus ChipStatus
    {
        get
        {
            return chipStatus;
        }
        set
        {
            chipStatus = value;

            // The target marker is visible only in Target status; every other status hides it.
            if (chipStatus == E_ChipStatus.Target)
            {
                targetGameObject.SetActive(true);
            }
            else
            {
                targetGameObject.SetActive(false);
            }
        }
    }
    public Vector3 TargetPosition { get; set; }
    public float SpeedFactor { get; set; }
    public float BounceFactor { get; set; }

    public virtual void Initialize()
    {
        animator.enabled = false;

        ChipStatus = E_ChipStatus.Normal;
        SpeedFactor = 0f;
        BounceFactor = 0f;

        SetNormalSprite();
    }

    public virtual void Destroy()
    {
        // The object goes back to the pool for reuse, so a reused chip relies on Initialize to
        // reset its state.
        ObjectPool.Recycle(gameObject);
    }

    public virtual void SetNormalSprite()
    {
        spriteRenderer.sprite = normalSprite;
    }

    public virtual void PlayCreate()
    {
        animator.enabled = true;
        // Layer -1 plays the state on whichever layer holds it, and normalized time 0 restarts it
        // from the beginning. Update(0) applies the first frame immediately.
        animator.Play(createHash, -1, 0f);
        animator.Update(0f);
    }

    public virtual void PlayDelete()
    {
        // Sprite and status are reset first, so a chip shown as targeted enters the delete
        // animation with its normal look and the marker hidden.
        SetNormalSprite();
        ChipStatus = E_ChipStatus.Removed;

        animator.enabled = true;
        animator.Play(deleteHash, -1, 0f);
        animator.Update(0f);
    }

    public virtual void OnEndCreateAnimation()
    {
        animator.enabled = false;
        SetNormalSprite();
    }

    public virtual void OnEndActionAnimation()
    {
        Destroy();
    }

    public virtual void OnEndDeleteAnimation()
    {
        Destroy();
    }
}
