/// <summary>
/// Social network kinds; Count follows the three members and equals three.
/// </summary>
public enum E_SocialType
{
  Vk,
  Ok,
  Fb,
  Count
}
