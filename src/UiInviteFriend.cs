/*
 * Friend entry in an invite list: Show stores the id and fills in the name and photo, and a click
 * passes the id to clickButtonEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiInviteFriend : BaseMonoBehaviour {
	public Action<string> clickButtonEvent;


	[SerializeField]
	RawImage photoRawImage;
	[SerializeField]
	Text nameText;


	string id;


	public void Show(string id, string photoUrl, string name) {
		gameObject.SetActive(true);

		this.id = id;

		nameText.text = name.ToUpper();
		photoRawImage.texture = null;

		// Coroutines need an active object, so the photo loads only when the entry is active in
		// the hierarchy.
		if(!string.IsNullOrEmpty(photoUrl) && gameObject.activeInHierarchy) {
			Action<Texture2D> getTextureCallback = (Texture2D texture2D) => {
				photoRawImage.texture = texture2D;
			};

			StartCoroutine(CacheManager.Instance.LoadTexture2D(photoUrl, getTextureCallback));
		}
	}
	public void OnClickButton() {
		if(clickButtonEvent != null) {
			clickButtonEvent(id);
		}
	}
}
