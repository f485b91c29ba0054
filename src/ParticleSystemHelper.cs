/*
 * Each frame checks whether the assigned particle system has finished; once it has, the object
 * goes back to ObjectPool when isTrashMan is set, and otherwise it is only deactivated.
 */
using UnityEngine;

public class ParticleSystemHelper : MonoBehaviour {
	[SerializeField]
	private ParticleSystem		particle;
	[SerializeField]
	private bool				isTrashMan = true;

	// Методы MonoBehaviour
	#region MonoBehaviour

	private void Update () {
		if (particle.IsAlive () == false) {
			// Уничтожение объекта.
			if (isTrashMan) {
				ObjectPool.Recycle (gameObject);
			}
			// Деактивация объекта.
			else {
				gameObject.SetActive (false);
			}
		}
	}

	#endregion
}
