/*
 * Level rule of the steps kind, carrying the step limit as its only data.
 */
using System;

[Serializable]
public class StepsRule : LevelRule {
	public int		stepsLimit;

	public StepsRule () {
		RuleType = E_LevelRuleType.Steps;
	}
}
