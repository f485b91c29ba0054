/*
 * Spins the loader in 45-degree steps, one per 0.05 seconds elapsed.
 */
using UnityEngine;

public class UiLoader : BaseMonoBehaviour {
	float factor;

	void Update() {
		factor += Time.deltaTime;

		if(factor < 0.05f) {
			return;
		}

		factor = 0;
		
		transform.Rotate(0, 0, 45);
	}
}
