using System.Collections;
using UnityEngine;

/// <summary>
/// The tutorial finger. Positions are in the units of the canvas it sits on (its centre is 0,0).
/// It points at a place, taps on it, or traces a path of letters over and over until hidden.
/// </summary>
public class Pointer : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransform;

    private const float MOVE_SPEED = 200f;
    private const float BOB_HEIGHT = 10f;

    public void Hide()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    public void ShowPoint(Vector3 position)
    {
        Show(position);
        StartCoroutine(PointAnimation(position));
    }

    public void ShowClick(Vector3 position)
    {
        Show(position);
        StartCoroutine(ClickAnimation());
    }

    public void ShowMove(params Vector3[] path)
    {
        Show(path[0]);
        StartCoroutine(MoveAnimation(path));
    }

    private void Show(Vector3 position)
    {
        // The object is activated first, since a coroutine cannot start on an inactive one.
        gameObject.SetActive(true);
        StopAllCoroutines();
        rectTransform.anchoredPosition = position;
        rectTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// Bobs up and down over the point, once a second.
    /// </summary>
    private IEnumerator PointAnimation(Vector2 position)
    {
        float time = 0f;
        while (true)
        {
            time += Time.deltaTime;
            rectTransform.anchoredPosition = position + new Vector2(0f, BOB_HEIGHT * Mathf.Sin(time * 2f * Mathf.PI));
            yield return null;
        }
    }

    /// <summary>
    /// Presses (shrinks) and releases, then rests, every second.
    /// </summary>
    private IEnumerator ClickAnimation()
    {
        while (true)
        {
            rectTransform.localScale = Vector3.one * 0.8f;
            yield return new WaitForSeconds(0.2f);
            rectTransform.localScale = Vector3.one;
            yield return new WaitForSeconds(0.8f);
        }
    }

    /// <summary>
    /// Moves through every point of the path at a steady speed, waits at the end, and starts
    /// again from the first point.
    /// </summary>
    private IEnumerator MoveAnimation(Vector3[] path)
    {
        while (true)
        {
            rectTransform.anchoredPosition = path[0];
            yield return new WaitForSeconds(0.3f);

            for (int i = 1; i < path.Length; i++)
            {
                Vector2 from = path[i - 1];
                Vector2 to = path[i];
                float duration = (to - from).magnitude / MOVE_SPEED;
                float time = 0f;

                while (time < duration)
                {
                    time += Time.deltaTime;
                    rectTransform.anchoredPosition = Vector2.Lerp(from, to, time / duration);
                    yield return null;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
}
