/// <summary>
/// Level task kinds, ChipsRemove at zero through FlowersRemove at eight.
/// </summary>
public enum E_LevelTaskType
{
  ChipsRemove,
  WordsCollect,
  AnchorDown,
  WordsFind,
  StepsMake,
  ParasitesRemove,
  PhraseCollect,
  BatteriesCharge,
  FlowersRemove
}
