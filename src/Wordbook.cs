/*
 * Holds the current language's letters, draws weighted random letter indexes, and answers word and
 * prefix queries against a trie built from a dictionary text asset. Instance is created lazily and
 * set to Localization's language. ChangeLanguage swaps the letter list and the paired index and
 * weight tables of the glas and sogl groups. LoadDictionary must run before HasWord or HasWords,
 * which call the trie directly.
 */
using rm.Trie;
using System;
using UnityEngine;

public class Wordbook
{
	/// <summary>
	/// When set, Contains accepts any word without consulting the trie.
	/// </summary>
	public static bool IS_DEBUG = false;

	public const int WORD_LETTER_MIN = 3;

	public static Wordbook Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Wordbook();
				instance.ChangeLanguage(Localization.Instance.Language);
			}
			return instance;
		}
	}

    public string[] Letters
    {
        get;
        private set;
    }

	public void ChangeLanguage(SystemLanguage language)
	{
		// Only Russian, English and French are handled. Any other language leaves Letters and the
		// tables as they were, which is null if nothing was set before.
		switch (language)
		{
			case SystemLanguage.Russian:
			{
				Letters = new string[]{"а", "б", "в", "г", "д", "е", "ж", "з", "и", "й", "к", "л", "м", "н", "о", "п", "р", "с", "т", "у", "ф", "х", "ц", "ч", "ш", "щ", "ъ", "ы", "ь", "э", "ю", "я"};

				// Both index arrays hold positions in Letters. Each weight array lines up element
				// by element with its index array.
				glasIndex  = new int[]{ 0, 5, 8, 14, 19, 26, 27, 28, 29, 30, 31 };
				soglIndex  = new int[]{ 1, 2, 3, 4, 6, 7, 9, 10, 11, 12, 13, 15, 16, 17, 18, 20, 21, 22, 23, 24, 25 };

				glasFactor = new float[] { 0.2168f, 0.1873f, 0.1857f, 0.2327f, 0.0566f, 0.0009f, 0.0157f, 0.0592f, 0.0056f, 0.0062f, 0.0333f};
				soglFactor = new float[] { 0.0286f, 0.0597f, 0.0276f, 0.0429f, 0.0115f, 0.0315f, 0.0053f, 0.0938f, 0.0775f, 0.0445f, 0.1145f, 0.0564f, 0.1108f, 0.0897f,
											0.1163f, 0.0123f, 0.0123f, 0.0197f, 0.0224f, 0.0133f, 0.0094f};
				break;}

			case SystemLanguage.English:
			{
				Letters = new string[]{"a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z"};

				glasIndex  = new int[]{ 0, 4, 8, 14, 20, 24 };
				soglIndex  = new int[]{ 1, 2, 3, 5, 6, 7, 9, 10, 11, 12, 13, 15, 16, 17, 18, 19, 21, 22, 23, 25 };

				glasFactor = new float[] { 0.2017f, 0.2972f, 0.2058f, 0.1562f, 0.0944f, 0.0444f };
				soglFactor = new float[] { 0.0332f, 0.0619f, 0.064f, 0.0228f, 0.0504f, 0.0395f, 0.0037f, 0.0192f, 0.088f, 0.0469f, 0.1024f, 0.0482f, 0.0031f, 0.1183f,
											0.1515f, 0.1008f, 0.0161f, 0.0168f, 0.0047f, 0.0076f};
				break;}

			case SystemLanguage.French:
			{
				Letters = new string[]{"a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z"};

				glasIndex  = new int[]{ 0, 4, 8, 14, 20, 24 };
				soglIndex  = new int[]{ 1, 2, 3, 5, 6, 7, 9, 10, 11, 12, 13, 15, 16, 17, 18, 19, 21, 22, 23, 25 };

				glasFactor = new float[] { 0.1924f, 0.3593f, 0.2212f, 0.1347f, 0.0847f, 0.0064f };
				soglFactor = new float[] { 0.0224f, 0.0636f, 0.0418f, 0.0244f, 0.0282f, 0.0174f, 0.0033f, 0.0006f, 0.0656f, 0.0434f, 0.1386f, 0.0452f, 0.0082f, 0.1775f,
											0.1482f, 0.1272f, 0.0204f, 0.0002f, 0.0057f, 0.0172f};
				break;}
		}
	}

	public int RandomLetterId() 
	{
		var rndValue = UnityEngine.Random.value;
		var shiftValue = 0f;
		// Flipping on every call makes the favoured group alternate. One call picks glas with 70%
		// odds, and the next picks sogl with 90% odds.
		isGlasTurn = !isGlasTurn;

		if (isGlasTurn) 
		{
			// A second random draw chooses the group. rndValue is then compared against the
			// running sum of that group's weights.
			if (UnityEngine.Random.value <= 0.7f)
			{
				for (var i = 0; i < glasFactor.Length; i++)
				{
					// Take English glas weights 0.2017 and 0.2972 with rndValue 0.45. The sum
					// reaches 0.4989 at i = 1, so glasIndex[1] = 4 is returned, which is "e" in
					// Letters.
					shiftValue += glasFactor[i];
					if (shiftValue >= rndValue || i == glasFactor.Length - 1)
					{
						return glasIndex[i];
					}
				}
			}
			else
			{
				for (var i = 0; i < soglFactor.Length; i++)
				{
					shiftValue += soglFactor[i];
					if (shiftValue >= rndValue || i == soglFactor.Length - 1)
					{
						return soglIndex[i];
					}
				}
			}
		}
		else
		{
			if (UnityEngine.Random.value <= 0.9f)
			{
				for (var i = 0; i < soglFactor.Length; i++)
				{
					shiftValue += soglFactor[i];
					if (shiftValue >= rndValue || i == soglFactor.Length - 1)
					{
						return soglIndex[i];
					}
				}
			}
			else
			{
				for (var i = 0; i < glasFactor.Length; i++)
				{
					shiftValue += glasFactor[i];
					if (shiftValue >= rndValue || i == glasFactor.Length - 1)
					{
						return glasIndex[i];
					}
				}
			}
		}

		// Not reached: the last letter of a group takes what its weights, summing just below 1,
		// leave over.
		return -1;
	}

	public int GetLetterId(char letter) 
	{
		return GetLetterId(letter.ToString());
	}

	public int GetLetterId(string letter) 
	{
		// This is an ordinal string comparison against the lowercase entries, so "A" returns -1
		// for English.
		for (var i = 0; i < Letters.Length; i++) 
		{
			if (letter == Letters[i]) 
			{
				return i;
			}
		}
		return -1;
	}

	public bool Contains(string word) 
	{
		if (IS_DEBUG)
		{
			return true;
		}
		return HasWord(word);
	}

	public bool HasWord (string word) 
	{
		return wordTrie.HasWord(word);
	}
	
	public bool HasWords (string prefix) 
	{
		return wordTrie.HasWords(prefix);
	}

	public bool IsLoadedDictionary() 
	{
		return wordTrie != null;
	}

	public void LoadDictionary(TextAsset textAsset)
	{
		// Lines are split on '\n'. TrimEnd later strips trailing whitespace such as a '\r' from
		// CRLF text, and each line is lowercased before it enters the trie.
		var words = textAsset.text.Split('\n');
        Array.Sort(words);

        wordTrie = TrieFactory.CreateTrie();

		for (var i = 0; i < words.Length; i++) 
		{
			words[i] = words[i].TrimEnd().ToLower();
			wordTrie.AddWord(words[i]);
        }

        // After the trie is built, this asks Unity to unload unreferenced assets and then forces a
        // garbage collection.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

	private int[] glasIndex;
	private int[] soglIndex;
	
	private float[] glasFactor;
	private float[] soglFactor;

	private Trie wordTrie;
	private bool isGlasTurn;

	private static Wordbook instance;
}
