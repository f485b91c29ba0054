/*
 * Moves a pooled object along a straight line from a start to an end point over a set time, then
 * returns it to the pool; Init places it and starts the flight, a coroutine that lerps each frame
 * with z held at -10.
 */
using System.Collections;
using UnityEngine;

public class Key : BaseMonoBehaviour
{
    private Vector3 startPosition;
    private Vector3 endPosition;
    private Vector3 currPosition;
    private float time;
    private Coroutine animationCoroutine;

    public void Init(Vector3 startPosition, Vector3 endPosition, float time)
    {
        this.startPosition = startPosition;
        this.endPosition = endPosition;
        this.time = time;

        transform.position = this.startPosition;
        if (animationCoroutine != null)
        {
            // A pooled key reused mid-flight must not run two animations.
            StopCoroutine(animationCoroutine);
        }
        animationCoroutine = StartCoroutine(Animation());
    }

    private IEnumerator Animation()
    {
        float factor = 0;
        while (factor < 1)
        {
            // factor grows by this frame's share of the flight time; with time 0.5 at 60 fps it
            // gains about 0.033 per frame and ends after about 30 frames.
            factor += Time.deltaTime / time;
            if (factor > 1)
            {
                // Clamped so the last frame lands exactly on endPosition.
                factor = 1;
            }
            currPosition = Vector3.Lerp(startPosition, endPosition, factor);
            currPosition.z = -10;

            transform.position = currPosition;

            yield return null;
        }

        // Cleared before recycling so a later Init finds no flight to stop.
        animationCoroutine = null;
        ObjectPool.Recycle(gameObject);
    }
}
