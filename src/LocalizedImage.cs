/*
 * At Start, sets this object's Image to the sprite its key maps to and then resizes the Image to
 * that sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedImage : MonoBehaviour {
	[SerializeField]
	private string localizedKey = "INSERT_KEY_HERE";

	#region MonoBehaviour

	private void Start () {
		Image		uiImage = GetComponent<Image> ();
		Sprite		spriteObject = Localization.Instance.GetSprite (localizedKey);

		uiImage.sprite	= spriteObject;
		uiImage.SetNativeSize ();
	}

	#endregion
}
