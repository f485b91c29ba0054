/*
 * One friend slot on a level bar: Show activates it, sets the score and the upper-cased name,
 * clears the old photo and then loads the new one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiLevelFriend : BaseMonoBehaviour {
	[SerializeField]
	RawImage photoRawImage;
	[SerializeField]
	Text scoreText;
	[SerializeField]
	Text nameText;



	public void Show(string photoUrl, int score, string name) {
		gameObject.SetActive(true);

		scoreText.text = score.ToString();
		nameText.text = name.ToUpper();
		photoRawImage.texture = null;

		if(!string.IsNullOrEmpty(photoUrl) && gameObject.activeInHierarchy) {
			Action<Texture2D> getTextureCallback = (Texture2D texture2D) => {
				// Skips the texture if the slot was destroyed while it was loading.
				if(gameObject == null) {
					return;
				}

				photoRawImage.texture = texture2D;
			};

			StartCoroutine(CacheManager.Instance.LoadTexture2D(photoUrl, getTextureCallback));
		}
	}
}
