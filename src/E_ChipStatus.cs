/// <summary>
/// Chip states; Normal is zero, the default for an unset field.
/// </summary>
public enum E_ChipStatus
{
  Normal,
  Select,
  Target,
  Removed,
  Move,
  Bounce
}
