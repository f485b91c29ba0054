/*
 * Tracks which words in a list have been found, one flag per word; the description lists the words
 * still missing, each wrapped in a rich-text color tag.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class WordsFindTask : LevelTask {
	public bool[]		isWordFinds;
	public string[]		words = new string[]{ string.Empty };

	public WordsFindTask () {
		TaskType = E_LevelTaskType.WordsFind;
	}

	public override bool IsComplete () {
		// Missing flags are created on the first check, so IsComplete and GetDescription work
		// before Reset has been called.
		if (isWordFinds == null) {
			Reset ();
		}

		bool	value = true;

		for (int i = 0; i < words.Length; i++) {
			if (isWordFinds [i] == false) {
				value = false;
			}
		}

		return value;
	}

	public override void Reset () {
		isWordFinds = new bool[words.Length];
	}

	public override string GetDescription () {
		string				value;

		if (IsComplete ()) {
			return Localization.Instance.Get ("TASK_COMPLETE");
		}

		value = string.Empty;

		List<string>	list = new List<string> ();

		for (int i = 0; i < words.Length; i++) {
			if (isWordFinds [i] == false) {
				list.Add (string.Format ("<color=#E05364>{0}</color>", words [i]));
			}
		}

		// One missing word uses the first key and several use the second. The words follow on a
		// new line, separated by commas; for example, two missing words give the text, a line
		// break, then "<color=#E05364>A</color>, <color=#E05364>B</color>".
		if (list.Count == 1) {
			value = Localization.Instance.Get ("TASK_WORDS_FIND");
		}
		else {
			value = Localization.Instance.Get ("TASK_WORDS_FIND2");
		}
		value += "\n";
		value += string.Join (", ", list.ToArray ());

		return value;
	}
}
