/*
 * A character speech popup. Show turns on one character pose by emotion, sets the text, and stores
 * a voice clip and a fallback duration. When the open animation ends, a coroutine hides the window
 * once the voice stops or the duration passes, and only from then is the close button allowed.
 * PlayVoice plays the stored clip once. WaitForHidden lets callers yield until the window object
 * is inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManWindow : Window {

  /// <summary>
  /// The enum order must match manGameObjects, because the emotion value is used as the array
  /// index.
  /// </summary>
  public enum E_Emotion {
    Lessen,
    Approval,
    Confusion,
    HelmetLessen,
  }

  [SerializeField]
  private GameObject[] manGameObjects;
  [SerializeField]
  private Text messageText;

  private AudioClip voice;
  private float wait;

  private bool isCloseButtonAccess;
  private Coroutine waitCoroutine;

  public void Show(string message, E_Emotion emotion, AudioClip audioClip, float duration = 3f) {
    base.Show();

    this.voice = audioClip;
    this.wait = duration;

    for (int i = 0; i < manGameObjects.Length; i++) {
      manGameObjects[i].SetActive(false);
    }
    manGameObjects[(int)emotion].SetActive(true);
    messageText.text = message;
    isCloseButtonAccess = false;

    // Stops any auto-hide coroutine left from an earlier showing so it cannot hide this one.
    if (waitCoroutine != null) {
      StopCoroutine(waitCoroutine);
    }
    waitCoroutine = null;
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    SingletonMonoBehaviour<AudioManager>.Instance.StopVoice();
    isCloseButtonAccess = false;

    if (waitCoroutine != null) {
      StopCoroutine(waitCoroutine);
    }
    waitCoroutine = null;
  }

  public override void OnEndShowAnimation() {
    base.OnEndShowAnimation();

    if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice()) {
      waitCoroutine = StartCoroutine(WaitVoice());
    }
    else {
      waitCoroutine = StartCoroutine(WaitTime(wait));
    }

    isCloseButtonAccess = true;
  }

  public void PlayVoice() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(voice);
    voice = null;
  }

  public void OnClickCloseButton() {
    if (!isCloseButtonAccess) {
      return;
    }

    Hide();
  }

  private System.Collections.IEnumerator WaitTime(float wait) {
    yield return new WaitForSeconds(wait);

    Hide();

    waitCoroutine = null;
  }

  private System.Collections.IEnumerator WaitVoice() {
    while (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice()) {
      yield return null;
    }

    Hide();

    waitCoroutine = null;
  }

  public System.Collections.IEnumerator WaitForHidden() {
    while (gameObject.activeSelf) {
      yield return null;
    }
  }
}
