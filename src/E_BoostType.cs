/// <summary>
/// Boost kinds; SpinnerWindow casts them to index uiBoosts, and Count equals four.
/// </summary>
public enum E_BoostType
{
  Swap,
  Break,
  Remove,
  Find,
  Count
}
