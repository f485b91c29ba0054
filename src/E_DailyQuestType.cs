/// <summary>
/// Daily quest kinds; Count equals fifteen, and None is -1, outside the zero-based range of real
/// quests.
/// </summary>
public enum E_DailyQuestType
{
  CollectWords,
  CollectWordsBig,
  DeleteParasite,
  DeleteBlock,
  CollectAnchor,
  RemoveLocked,
  RemoveLockedBig,
  RemoveFreez,
  RemoveFreezBig,
  DeleteChips,
  CollectStars,
  CollectScore,
  InviteFriends,
  DeleteBonus,
  DeleteBonusBig,
  Count,
  None = -1
}
