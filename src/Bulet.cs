/*
 * Moves a pooled Bulet along a curved path from a start point to an end point over a set time.
 * Init clears the trail and restarts the Animation coroutine, which recycles the object to
 * ObjectPool one second after it arrives. SetColor swaps the trail gradient.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bulet : BaseMonoBehaviour
{
    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private AnimationCurve animationCurve;
    [SerializeField]
    private Gradient[] gradients;

    private Vector3 startPosition;
    private Vector3 endPosition;
    private Vector3 currPosition;
    private float time;
    private Coroutine animationCoroutine;

    public void Init(Vector3 startPosition, Vector3 endPosition, float time)
    {
        // Clearing first keeps the trail from drawing a line from where a reused object last was
        // to the new start.
        trailRenderer.Clear();

        this.startPosition = startPosition;
        this.endPosition = endPosition;
        this.time = time;

        transform.position = this.startPosition;
        // Stopping the old coroutine keeps two animations from writing transform.position on the
        // same frames.
        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
        }
        animationCoroutine = StartCoroutine(Animation());
    }

    /// <summary>
    /// gradientIndex must be a valid index into gradients.
    /// </summary>
    public void SetColor(int gradientIndex)
    {
        trailRenderer.colorGradient = gradients[gradientIndex];
    }

    private IEnumerator Animation()
    {
        float factor = 0;
        while (factor < 1)
        {
            // With time 0.5 and deltaTime 0.02, each frame adds 0.04, so the trip takes about 25
            // frames. With time 0 the step is infinite and is clamped to 1 on the first frame.
            factor += Time.deltaTime / time;
            if (factor > 1)
            {
                factor = 1;
            }
            // Slerp treats both points as vectors from the world origin, so the path arcs around
            // the origin. The same curve value is then added to x and to y.
            currPosition = Vector3.Slerp(startPosition, endPosition, factor);
            currPosition.x += animationCurve.Evaluate(factor);
            currPosition.y += animationCurve.Evaluate(factor);
            currPosition.z = -10;

            transform.position = currPosition;

            yield return null;
        }

        yield return new WaitForSeconds(1f);
        ObjectPool.Recycle(gameObject);
    }
}
