/*
 * One found-word entry with an underline, a score and an optional length bonus badge. Words with a
 * score of 0 show in red with no score or badge; scored words show in green. The underline width
 * grows with word length in sevenths of the row width, reaching full width at seven letters.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiWord : BaseMonoBehaviour
{
	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private Image lineImage;
	[SerializeField]
	private RectTransform lineRectTransform;
	[SerializeField]
	private Image bonusImage;
	[SerializeField]
	private Text wordText;
	[SerializeField]
	private Text scoreText;
	[SerializeField]
	private Sprite[] bonusSprites;

	/// <summary>
	/// Must be set through SetShowBonus before SetWord for the badge logic to run.
	/// </summary>
	bool isShowBonus;
	Vector2 lineSizeDelta;

	void Start()
	{
		// Starts the underline at full row width and keeps its height; SetWord later changes only
		// x.
		lineSizeDelta = lineRectTransform.sizeDelta;
		lineSizeDelta.x = rectTransform.rect.width;
		lineRectTransform.sizeDelta = lineSizeDelta;
	}

	public void SetShowBonus(bool isShowBonus)
	{
		this.isShowBonus = isShowBonus;
	}

	public void SetWord(string word, int score)
	{
		wordText.text = word.ToUpper();
		if (score == 0)
		{
			wordText.color = Config.COLOR_RED;
			lineImage.color = Config.COLOR_RED;
			bonusImage.gameObject.SetActive(false);
			scoreText.gameObject.SetActive(false);
		}
		else
		{
			scoreText.text = score.ToString();
			wordText.color = Config.COLOR_GREEN;
			lineImage.color = Config.COLOR_GREEN;
			scoreText.gameObject.SetActive(true);
			// When bonuses are off, the badge keeps whatever active state it already had.
			if (isShowBonus)
			{
				// A 5-letter word gets sprite 0, 6 letters gets sprite 1, and 7 or more gets
				// sprite 2; shorter words get no badge.
				if (word.Length >= 7)
				{
					bonusImage.gameObject.SetActive(true);
					bonusImage.sprite = bonusSprites[2];
				}
				else if (word.Length == 6)
				{
					bonusImage.gameObject.SetActive(true);
					bonusImage.sprite = bonusSprites[1];
				}
				else if (word.Length == 5)
				{
					bonusImage.gameObject.SetActive(true);
					bonusImage.sprite = bonusSprites[0];
				}
				else
				{
					bonusImage.gameObject.SetActive(false);
				}
			}
		}

		if (word.Length >= 7)
		{
			lineSizeDelta.x = rectTransform.rect.width;
			lineRectTransform.sizeDelta = lineSizeDelta;
		}
		else
		{
			// A 3-letter word in a 280-wide row gets an underline 120 wide, which is 3/7 of the
			// width.
			lineSizeDelta.x = rectTransform.rect.width * (1f/7 * word.Length);
			lineRectTransform.sizeDelta = lineSizeDelta;
		}
	}
}
