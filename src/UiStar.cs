/*
 * Star icon that plays a show animation and spawns a pooled particle when switched on. When
 * switched off, it shows an off sprite, or hides the image if there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiStar : MonoBehaviour
{
	[SerializeField]
	private GameObject starParticlePrifab;
	[SerializeField]
	private Image image;
	[SerializeField]
	private Sprite onSprite;
	[SerializeField]
	private Sprite offSprite;
	[SerializeField]
	private Animator animator;

	bool isOn;
	int showHash = Animator.StringToHash("ShowAnimation");

	public bool IsOn
	{
		get
		{
			return isOn;
		}

		set
		{
			isOn = value;
			if (isOn)
			{
				image.sprite = onSprite;
				image.enabled = true;
				animator.enabled = true;
				animator.Play(showHash, -1, 0);
				animator.Update(0);
				// A particle is spawned every time the setter receives true, including when the
				// star is already on.
				ObjectPool.Spawn(starParticlePrifab, transform.position);
			}
			else
			{
				// Without an off sprite the image is disabled, and the on branch turns it back on.
				if (offSprite != null)
				{
					image.sprite = offSprite;
				}
				else
				{
					image.enabled = false;
				}
				animator.enabled = false;
			}
		}
	}

	/// <summary>
	/// Leaves the on sprite in place and stops the animator once the show animation is finished.
	/// </summary>
	public void OnEndAnimation()
	{
		image.sprite = onSprite;
		animator.enabled = false;
	}
}
