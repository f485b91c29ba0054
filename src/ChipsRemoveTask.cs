/*
 * Counts removed chips toward a limit; the task is complete once the counter reaches it, and a
 * limit of zero or less makes it complete from the start.
 */
using System;

[Serializable]
public class ChipsRemoveTask : LevelTask {
	public int		chipsCollected;
	public int		chipsLimit;

	public ChipsRemoveTask () {
		TaskType = E_LevelTaskType.ChipsRemove;
	}

	public override bool IsComplete () {
		if (chipsCollected >= chipsLimit) {
			return true;
		}
		return false;
	}

	public override void Reset () {
		chipsCollected = 0;
	}

	public override string GetDescription () {
		// For example, a limit of 10 with 4 collected leaves 6, which falls through to the third
		// text key.
		int		count = chipsLimit - chipsCollected;

		if (IsComplete ()) {
			return Localization.Instance.Get ("TASK_COMPLETE");
		}
		else if (count == 1) {
			return string.Format (Localization.Instance.Get ("TASK_CHIPS_REMOVE"), count);
		}
		else if (count < 5) {
			return string.Format (Localization.Instance.Get ("TASK_CHIPS_REMOVE2"), count);
		}
		else {
			return string.Format (Localization.Instance.Get ("TASK_CHIPS_REMOVE3"), count);
		}
	}
}
