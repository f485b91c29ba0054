/*
 * Writes the localized string for its key into this object's Text once, at Start; a missing key
 * shows the key itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
	[SerializeField]
	private string localizedKey = "INSERT_KEY_HERE";

	#region MonoBehaviour

	private void Start () {
		Text		uiText = GetComponent<Text> ();

		uiText.text	= Localization.Instance.Get (localizedKey);
	}

	#endregion
}
