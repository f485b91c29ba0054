using UnityEngine;

public class AnimationHelper : BaseMonoBehaviour {
	[SerializeField]
	private Animator			animator;

	// Методы MonoBehaviour
	#region MonoBehaviour

	private void OnEnable () {
		// Обновляет анимацию, для того чтобы показать первый кадр.
		if (animator != null) {
			// A zero-length update applies the current state's first frame at once, so the object
			// does not show one stale frame on enable.
			animator.Update (0f);
		}
	}

	#endregion

	/// <summary>
	/// Returns the object to the pool instead of destroying it, so it can be reused later.
	/// </summary>
	public void DestroyObject () {
		ObjectPool.Recycle (gameObject);
	}

	/// <summary>
	/// Hides the object but keeps it in the scene, unlike DestroyObject.
	/// </summary>
	public void InactiveObject () {
		gameObject.SetActive (false);
	}
}
