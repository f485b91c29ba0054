/*
 * Turns about z by angle degrees each frame, so the speed tracks the frame rate.
 */
using UnityEngine;

public class UiRotation : BaseMonoBehaviour {
	[SerializeField]
	float angle;

	void Update () {
		transform.Rotate(0, 0, angle);
	}
}
