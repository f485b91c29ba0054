/*
 * Level rule of the deadline kind; it carries no data beyond its rule type.
 */
using System;

[Serializable]
public class DeadLineRule : LevelRule {
	public DeadLineRule () {
		RuleType = E_LevelRuleType.DeadLine;
	}
}
