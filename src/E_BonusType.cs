/// <summary>
/// Bonus chip kinds; Count comes last, so its value, three, equals their number.
/// </summary>
public enum E_BonusType
{
  Bomb,
  Row,
  Firework,
  Count
}
