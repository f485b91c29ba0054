/*
 * Floating text label. Show places a pooled TextMesh, plus an optional shadow, above a point. It
 * then starts a coroutine that hides the text briefly, lifts it while fading, and returns it to
 * ObjectPool.
 */
using UnityEngine;
using System.Collections;

public class TextFly : BaseMonoBehaviour
{
	[SerializeField]
	private TextMesh textMesh;
	[SerializeField]
	private TextMesh shadowTextMesh;

	private Vector3 position;
	private Color color;
	private Color shadowColor;

	public void Show(string text, Vector3 position)
	{
		// Vector3 is a struct, so lifting this copy by 11 units leaves the caller's vector
		// unchanged.
		position.y += 11;

		transform.position = this.position = position;
		textMesh.text = text;
		color = textMesh.color;

		if (shadowTextMesh != null)
		{
			shadowTextMesh.text = text;
			shadowColor = shadowTextMesh.color;
		}

		StartCoroutine(Animation());
	}

	/// <summary>
	/// Анимация вылетающих текстовых сообщений
	/// </summary>
	private IEnumerator Animation()
	{
		float factor = 0f;
		color.a = 0f;
		textMesh.color = color;
		if (shadowTextMesh != null)
		{
			shadowColor.a = 0f;
			shadowTextMesh.color = shadowColor;
		}
		yield return new WaitForSeconds(0.15f);

		color.a = 1f;
		while (color.a > 0)
		{
			factor += Time.deltaTime;

			// Alpha holds at 1 for half a second, then drops by one per second. The text therefore
			// lasts about 1.5 s after the delay and rises about 45 units.
			if (factor > 0.5f)
			{
				color.a -= Time.deltaTime;
			}

			shadowColor.a = color.a / 2;

			position.y += Time.deltaTime * 30;
			transform.position = position;
			textMesh.color = color;
			if (shadowTextMesh != null)
			{
				shadowTextMesh.color = shadowColor;
			}
			yield return null;
		}

		ObjectPool.Recycle(gameObject);
	}
}
