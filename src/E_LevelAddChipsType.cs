/// <summary>
/// Level chip-adding modes; None is zero, the default for an unset field.
/// </summary>
public enum E_LevelAddChipsType
{
  None,
  Regular,
  RowStep
}
