using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of every window. Show puts the window on the WindowManager stack once and Hide takes it off
/// at once, so the window below reappears while this one animates out. The show and hide clips end
/// with the animation events OnEndShowAnimation and OnEndHideAnimation.
/// </summary>
public class Window : MonoBehaviour
{
  private static readonly int SHOW_ANIMATION = Animator.StringToHash("ShowAnimation");
  private static readonly int HIDE_ANIMATION = Animator.StringToHash("HideAnimation");

  /// <summary>
  /// One-shot: cleared before it runs, and cleared again by Hide.
  /// </summary>
  public Action onEndShowAnimation;
  /// <summary>
  /// One-shot: cleared before it runs. It may be set before Show or right after Hide.
  /// </summary>
  public Action onEndHideAnimation;

  [SerializeField] protected Animator animator;

  private RectTransform cachedRectTransform;
  private bool          isShow;
  private Coroutine     endShowCoroutine;

  /// <summary>
  /// Fetched on first use, since windows start inactive and WindowManager reads it from any of them.
  /// </summary>
  public RectTransform rectTransform
  {
    get
    {
      if(cachedRectTransform == null)
      {
        cachedRectTransform = transform as RectTransform;
      }
      return cachedRectTransform;
    }
  }

  public bool IsShow()
  {
    return isShow;
  }

  public virtual void Show(bool animation = true)
  {
    gameObject.SetActive(true);

    if(!isShow)
    {
      isShow = true;
      WindowManager.Instance.Add(this);
    }
    rectTransform.SetAsLastSibling();

    StopEndShow();
    if(animation && animator != null)
    {
      animator.enabled = true;
      animator.Play(SHOW_ANIMATION, -1, 0f);
      animator.Update(0f);
    }
    else
    {
      // Deferred a frame: subclasses set their state after base.Show returns, and the end
      // handlers read that state.
      endShowCoroutine = StartCoroutine(EndShowNextFrame());
    }
  }

  public virtual void Hide(bool animation = true)
  {
    if(isShow)
    {
      isShow = false;
      WindowManager.Instance.Remove(this);
    }
    onEndShowAnimation = null;
    StopEndShow();

    if(animation && animator != null && gameObject.activeInHierarchy)
    {
      animator.enabled = true;
      animator.Play(HIDE_ANIMATION, -1, 0f);
      animator.Update(0f);
    }
    else
    {
      OnEndHideAnimation();
    }
  }

  /// <summary>
  /// Animation event at the end of the show clip.
  /// </summary>
  public virtual void OnEndShowAnimation()
  {
    Action action = onEndShowAnimation;
    onEndShowAnimation = null;
    if(action != null)
    {
      action();
    }
  }

  /// <summary>
  /// Animation event at the end of the hide clip.
  /// </summary>
  public virtual void OnEndHideAnimation()
  {
    gameObject.SetActive(false);

    Action action = onEndHideAnimation;
    onEndHideAnimation = null;
    if(action != null)
    {
      action();
    }
  }

  private IEnumerator EndShowNextFrame()
  {
    yield return null;

    endShowCoroutine = null;
    OnEndShowAnimation();
  }

  private void StopEndShow()
  {
    if(endShowCoroutine != null)
    {
      StopCoroutine(endShowCoroutine);
    }
    endShowCoroutine = null;
  }
}
