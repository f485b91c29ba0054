/*
 * Places a clickable overlay over a given rect and lets a coroutine wait for it to be pressed;
 * Show clears the click flag, OnClickButton sets it, and WaitForClick consumes it.
 */
using System.Collections;
using UnityEngine;

public class UiTutorialButton : MonoBehaviour
    {
        [SerializeField]
        private RectTransform rectTransform;

        private bool isClick;

        public void Show(Rect rect)
        {
            gameObject.SetActive(true);
            rectTransform.anchoredPosition = rect.position;
            rectTransform.sizeDelta = rect.size;
            // Drops any earlier click so waiting needs a fresh press.
            isClick = false;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnClickButton()
        {
            AudioManager.Instance.PlaySound(Config.SOUND_CLICK_2);
            isClick = true;
        }

        public IEnumerator WaitForClick()
        {
            while (!isClick)
            {
                // Checks the flag once per frame.
                yield return null;
            }
            // Consumes the click so the next wait blocks again.
            isClick = false;
        }
    }
