/*
 * One cartoon slide: Show sets the text, plays the optional voice clip and starts a fade-in, then
 * after a voice- or time-based pause raises endAnimationEvent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiSlide : MonoBehaviour
{
    public Action endAnimationEvent = null;

    [SerializeField] private Text text = null;
    [SerializeField] private Image image = null;
    [SerializeField] private float wait = 0f;

    public void Show(string text, AudioClip voice)
    {
        gameObject.SetActive(true);

        this.text.text = text;

        if (voice != null) SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(voice);

        StartCoroutine(Animation());
    }

    private IEnumerator Animation()
    {
        Color color = new Color(1f, 1f, 1f, 0f);
        Color textColor = text.color;

        image.color = color;

        while (color.a < 1f) {
            // Alpha grows by 0.8 per second, so the fade from 0 to 1 takes about 1.25 seconds; the
            // text alpha follows the image.
            color.a += Time.deltaTime * 0.8f;
            image.color = color;

            textColor.a = color.a;
            text.color = textColor;
            yield return null;
        }

        // With a voice playing, waits for it to stop plus 0.6 seconds; otherwise waits the
        // inspector-set wait time.
        if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice()) {
            while (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice()) {
                yield return null;
            }

            yield return new WaitForSeconds(0.6f);
        }
        else {
            yield return new WaitForSeconds(wait);
        }

        if (endAnimationEvent != null) endAnimationEvent();
    }
}
