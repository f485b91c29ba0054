/*
 * Full-screen loading cover with two animated phases. InAnimation shows the cover with a random
 * localized tip; OnEndInAnimation then turns off the animator and reveals the spinner and the tip.
 * OutAnimation hides them and plays the exit clip, and OnEndOutAnimation then deactivates the
 * cover and fires endHideAnimationEvent once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiPreloader : BaseMonoBehaviour {	
	[SerializeField]
	Image bgImage;
	[SerializeField]
	Image loaderImage;
	[SerializeField]
	Text text;

	[SerializeField]
	Animator animator;


	string[] tips;


	int inHash = Animator.StringToHash("InAnimation");
	int outHash = Animator.StringToHash("OutAnimation");

	public event Action endHideAnimationEvent;


	/// <summary>
	/// True from an In or Out call until its matching end handler disables the animator.
	/// </summary>
	public bool IsAnimation() {
		return animator.enabled;
	}

	public void InAnimation() {
		gameObject.SetActive(true);
		
		loaderImage.gameObject.SetActive(false);
		text.gameObject.SetActive(false);
		// Clears handlers left from the previous cycle, so subscribe after calling InAnimation.
		endHideAnimationEvent = null;
		
		if(tips == null) {
			tips = new string [] {
				Localization.Instance.Get("TIPS_0"),
				Localization.Instance.Get("TIPS_1"),
				Localization.Instance.Get("TIPS_2"),
				Localization.Instance.Get("TIPS_3"),
				Localization.Instance.Get("TIPS_4"),
				Localization.Instance.Get("TIPS_5"),
				Localization.Instance.Get("TIPS_6"),
				Localization.Instance.Get("TIPS_7"),
				Localization.Instance.Get("TIPS_8"),
				Localization.Instance.Get("TIPS_9"),
				Localization.Instance.Get("TIPS_10"),
			};
		}
		// Range with ints excludes the upper bound, so any of the 11 tips can be picked.
		text.text = tips[UnityEngine.Random.Range(0, tips.Length)];
		
		animator.enabled = true;
		animator.Play(inHash, -1, 0f);
		animator.Update(0f);
	}

	public void OutAnimation() {
		gameObject.SetActive(true);

		bgImage.color = Color.white;
		loaderImage.gameObject.SetActive(false);
		text.gameObject.SetActive(false);
		
		animator.enabled = true;
		animator.Play(outHash, -1, 0f);
		animator.Update(0f);
	}

	public void OnEndInAnimation() {
		animator.enabled = false;

		bgImage.color = Color.white;
		loaderImage.gameObject.SetActive(true);
		text.gameObject.SetActive(true);
	}

	public void OnEndOutAnimation() {
		gameObject.SetActive(false);

		animator.enabled = false;
		
		if(endHideAnimationEvent != null) {
			endHideAnimationEvent();
		}
		endHideAnimationEvent = null;
	}
}
