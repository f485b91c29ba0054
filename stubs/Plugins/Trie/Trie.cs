// Stand-in for the rm.Trie package (Wordbook's dictionary): a character trie with word and prefix lookup.
using System.Collections.Generic;

namespace rm.Trie
{
	public class Trie
	{
		private class Node
		{
			public readonly Dictionary<char, Node> Children = new Dictionary<char, Node>();
			public bool IsWord;
		}

		private readonly Node root = new Node();

		public void AddWord(string word)
		{
			Node node = root;
			foreach (char c in word)
			{
				Node child;
				if (!node.Children.TryGetValue(c, out child))
				{
					child = new Node();
					node.Children.Add(c, child);
				}
				node = child;
			}
			node.IsWord = true;
		}

		public bool HasWord(string word)
		{
			Node node = Find(word);
			return node != null && node.IsWord;
		}

		/// <summary>True if some added word starts with the prefix.</summary>
		public bool HasWords(string prefix)
		{
			Node node = Find(prefix);
			return node != null && (node.IsWord || node.Children.Count > 0);
		}

		private Node Find(string text)
		{
			Node node = root;
			foreach (char c in text)
			{
				if (!node.Children.TryGetValue(c, out node)) return null;
			}
			return node;
		}
	}

	public static class TrieFactory
	{
		public static Trie CreateTrie()
		{
			return new Trie();
		}
	}
}
