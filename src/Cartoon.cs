/*
 * Plays a sequence of UiSlide children one after another: each slide's end event triggers the
 * next, and after the last one endAnimationEvent notifies the owner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;

public class Cartoon : MonoBehaviour
{
    public Action endAnimationEvent = null;

    [SerializeField] private UiSlide[] uiSlides = null;

    private int cartoonIndex = 0;

    /// <summary>
    /// Starts at -1 so the first ShowNextSlide call moves to slide 0.
    /// </summary>
    private int currSlideIndex = -1;

    private void Awake()
    {
        gameObject.SetActive(false);

        for (int i = 0; i < uiSlides.Length; i++) {
            uiSlides[i].endAnimationEvent += OnEndAnimationSlide;
            uiSlides[i].gameObject.SetActive(false);
        }
    }

    public void Play(int cartoonIndex)
    {
        gameObject.SetActive(true);

        this.cartoonIndex = cartoonIndex;

        ShowNextSlide();
    }

    public void ShowNextSlide()
    {
        currSlideIndex++;

        // Keys are built from the cartoon and slide index, e.g. cartoon 2 slide 1 gives text key
        // CARTOON_2_1 and clip Cartoon_2_1.
        if (currSlideIndex < uiSlides.Length) {
            //localization
            uiSlides[currSlideIndex].Show(
                Localization.Instance.Get(string.Format("CARTOON_{0}_{1}", this.cartoonIndex, currSlideIndex)),
                BundleManager.Instance.GetAsset<AudioClip>("localization", string.Format("Cartoon_{0}_{1}", this.cartoonIndex, currSlideIndex)));
        }
        else {
            if (endAnimationEvent != null) endAnimationEvent();
        }
    }

    private void OnEndAnimationSlide()
    {
        ShowNextSlide();
    }
}
