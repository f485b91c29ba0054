/*
 * Tracks removed flowers against a limit, counting them in the field named flowersCharged; reset
 * zeroes it and the description picks its text by the remaining count.
 */
using System;

[Serializable]
public class FlowersRemoveTask : LevelTask {
	public int		flowersCharged;
	public int		flowersLimit;

	public FlowersRemoveTask () {
		TaskType = E_LevelTaskType.FlowersRemove;
	}

	public override bool IsComplete () {
		if (flowersCharged >= flowersLimit) {
			return true;
		}
		return false;
	}

	public override void Reset () {
		flowersCharged = 0;
	}

	public override string GetDescription () {
		// For example, a limit of 5 with 4 removed leaves 1 and uses the first key; counts of 2 to
		// 4 use the second key.
		int		count = flowersLimit - flowersCharged;

		if (IsComplete ()) {
			return Localization.Instance.Get ("TASK_COMPLETE");
		}
		else if (count == 1) {
			return string.Format (Localization.Instance.Get ("TASK_FLOWERS_REMOVE"), count);
		}
		else if (count < 5) {
			return string.Format (Localization.Instance.Get ("TASK_FLOWERS_REMOVE2"), count);
		}
		else {
			return string.Format (Localization.Instance.Get ("TASK_FLOWERS_REMOVE3"), count);
		}
	}
}
