/// <summary>
/// Level gift kinds; None is zero, so Swap through Find are one to four.
/// </summary>
public enum E_LevelGiftType
{
  None,
  Swap,
  Break,
  Remove,
  Find,
  Count
}
