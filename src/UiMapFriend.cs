/*
 * Friend marker on the map: Show activates it, picks a background from bgSprites by index, clears
 * the photo and loads a new one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiMapFriend : BaseMonoBehaviour {
	[SerializeField]
	Sprite[] bgSprites;

	[SerializeField]
	Image bgImage;

	[SerializeField]
	RawImage photoRawImage;

	public RectTransform rectTransform;

	public void Show(string photoUrl, int bgIndex = 0) {
		gameObject.SetActive(true);

		bgImage.sprite = bgSprites[bgIndex];
		photoRawImage.texture = null;

		if(!string.IsNullOrEmpty(photoUrl)) {
			Action<Texture2D> getTextureCallback = (Texture2D texture2D) => {
				// Drops the texture if the marker was destroyed in the meantime.
				if(gameObject == null) {
					return;
				}

				photoRawImage.texture = texture2D;
			};

			StartCoroutine(CacheManager.Instance.LoadTexture2D(photoUrl, getTextureCallback));
		}
	}
}
