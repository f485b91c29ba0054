using System;

[Serializable]
public abstract class LevelRule {
	public E_LevelRuleType		RuleType			{ get; protected set; }

	/// <summary>
	/// How new chips enter the board; set only by level data.
	/// </summary>
	public E_LevelAddChipsType	LevelAddChipsType	{ get; set; }
}
