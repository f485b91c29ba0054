/*
 * Move counter that shows the remaining steps for step-limited levels, or an infinity icon for any
 * other rule type.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSteps : MonoBehaviour
{
	[SerializeField]
	private Text text;
	[SerializeField]
	private Image infinityImage;

	int steps;

	public int Steps
	{
		get
		{
			return steps;
		}
		set
		{
			steps = value;
			text.text = steps.ToString();
		}
	}

	/// <summary>
	/// The rule type check comes before the cast; for a steps rule, the counter starts at
	/// stepsLimit.
	/// </summary>
	public void Restart(LevelRule levelRule)
	{
		if (levelRule.RuleType == E_LevelRuleType.Steps)
		{
			var rule = levelRule as StepsRule;
			Steps = rule.stepsLimit;
			text.gameObject.SetActive(true);
			infinityImage.gameObject.SetActive(false);
		}
		else
		{
			infinityImage.gameObject.SetActive(true);
			text.gameObject.SetActive(false);
		}
	}
}
