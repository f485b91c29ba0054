/*
 * Counts collected anchors toward a level limit; the task is complete once the counter reaches the
 * limit, reset zeroes the counter, and the description reports how many anchors remain.
 */
using System;

[Serializable]
public class AnchorDownTask : LevelTask {
	public int		anchorCollected;
	public int		anchorLimit;

	public AnchorDownTask () {
		TaskType = E_LevelTaskType.AnchorDown;
	}

	public override bool IsComplete () {
		if (anchorCollected >= anchorLimit) {
			return true;
		}
		return false;
	}

	public override void Reset () {
		anchorCollected = 0;
	}

	public override string GetDescription () {
		int		count = anchorLimit - anchorCollected;

		// Completion is checked first, so the branches below only see a remaining count of 1 or
		// more. For example, a limit of 7 with 3 collected leaves 4, which uses the second key.
		if (IsComplete ()) {
			return Localization.Instance.Get ("TASK_COMPLETE");
		}
		else if (count == 1) {
			return string.Format (Localization.Instance.Get ("TASK_ANCHOR_DOWN"), count);
		}
		else if (count < 5) {
			return string.Format (Localization.Instance.Get ("TASK_ANCHOR_DOWN2"), count);
		}
		else {
			return string.Format (Localization.Instance.Get ("TASK_ANCHOR_DOWN3"), count);
		}
	}
}
