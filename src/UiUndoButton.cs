/*
 * Undo button whose icon sprite and background colour follow its interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiUndoButton : MonoBehaviour
{
	[SerializeField]
	private Button button;
	[SerializeField]
	private Image image;
	[SerializeField]
	private Image imageIcon;
	[SerializeField]
	private Sprite onSprite;
	[SerializeField]
	private Sprite offSprite;
	[SerializeField]
	private Color onColor;
	[SerializeField]
	private Color offColor;

	public bool Interactable
	{
		get
		{
			return button.interactable;
		}
		set
		{
			// The look is updated together with button.interactable, so the two always match after
			// a set.
			if (value)
			{
				imageIcon.sprite = onSprite;
				image.color = onColor;
			}
			else
			{
				imageIcon.sprite = offSprite;
				image.color = offColor;
			}
			button.interactable = value;
		}
	}
}
