/// <summary>
/// Level rule kinds: Steps is zero and DeadLine is one.
/// </summary>
public enum E_LevelRuleType
{
  Steps,
  DeadLine
}
