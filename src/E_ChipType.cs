/// <summary>
/// Chip kinds, Letter through Swirl; Count follows them and equals eight.
/// </summary>
public enum E_ChipType
{
  Letter,
  Bonus,
  Block,
  Anchor,
  Fixed,
  Parasite,
  Battery,
  Swirl,
  Count
}
