/// <summary>
/// Gift kinds; Count follows FirstCoins and HideAds, so it equals two.
/// </summary>
public enum E_GiftType
{
  FirstCoins,
  HideAds,
  Count
}
