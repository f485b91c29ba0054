/// <summary>
/// Currency kinds: Coins, Real and Ads, numbered zero to two.
/// </summary>
public enum E_Currency
{
  Coins,
  Real,
  Ads
}
