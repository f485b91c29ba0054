/// <summary>
/// Word search contract: Init takes a word array and Search maps a word to an int.
/// </summary>
public interface SearchMethod
{
  void Init(string[] words);
  int Search(string word);
}
