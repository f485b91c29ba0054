/*
 * Tracks which characters of a phrase have been collected, one flag per character; the task is
 * complete when every flag is set.
 */
using System;

[Serializable]
public class PhraseCollectTask : LevelTask {
	public const int	LETTER_MAX = 16;

	public bool[]		isCollects;
	public string		phrase = string.Empty;

	public PhraseCollectTask () {
		TaskType = E_LevelTaskType.PhraseCollect;
	}

	public override bool IsComplete () {
		for (int i = 0; i < isCollects.Length; i++) {
			if (isCollects [i] == false) {
				return false;
			}
		}
		return true;
	}

	public override void Reset () {
		// Sizes the flags to the phrase and pre-marks spaces, so "AB C" needs only three letters.
		// IsComplete reads these flags, so Reset must run before it.
		isCollects = new bool[phrase.Length];
		for (int i = 0; i < phrase.Length; i++) {
			if (phrase [i] == ' ') {
				isCollects [i] = true;
			}
		}
	}

	public override string GetDescription () {
		return Localization.Instance.Get ("TASK_PHRASE_COLLECT2");
	}
}
