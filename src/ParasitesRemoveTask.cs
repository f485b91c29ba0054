/*
 * Counts parasites down instead of up: reset sets the counter to the limit, and the task completes
 * once the counter drops to zero or below.
 */
using System;

[Serializable]
public class ParasitesRemoveTask : LevelTask {
	public int		parasiteCount;
	public int		parasiteLimit;

	public ParasitesRemoveTask () {
		TaskType = E_LevelTaskType.ParasitesRemove;
	}

	public override bool IsComplete () {
		if (parasiteCount <= 0) {
			return true;
		}
		return false;
	}

	public override void Reset () {
		parasiteCount = parasiteLimit;
	}
		
	public override string GetDescription () {
		// The remaining number comes straight from parasiteCount; for example, 3 left picks the
		// second key and 6 left picks the third.
		if (IsComplete ()) {
			return Localization.Instance.Get ("TASK_COMPLETE");
		}
		else if (parasiteCount == 1) {
			return string.Format (Localization.Instance.Get ("TASK_PARASITES_REMOVE"), parasiteCount);
		}
		else if (parasiteCount < 5) {
			return string.Format (Localization.Instance.Get ("TASK_PARASITES_REMOVE2"), parasiteCount);
		}
		else {
			return string.Format (Localization.Instance.Get ("TASK_PARASITES_REMOVE3"), parasiteCount);
		}
	}
}
