/*
 * Tracks charged batteries against a level limit; reset zeroes the counter and the description
 * shows the remaining number in localized text.
 */
using System;

[Serializable]
public class BatteriesChargeTask : LevelTask {
	public int		batteriesCharged;
	public int		batteriesLimit;

	public BatteriesChargeTask () {
		TaskType = E_LevelTaskType.BatteriesCharge;
	}

	public override bool IsComplete () {
		if (batteriesCharged >= batteriesLimit) {
			return true;
		}
		return false;
	}

	public override void Reset () {
		batteriesCharged = 0;
	}
		
	public override string GetDescription () {
		int		count = batteriesLimit - batteriesCharged;

		// Completion is checked first, so a remaining count of zero or below never reaches the 1,
		// 2–4 and 5-or-more branches below.
		if (IsComplete ()) {
			return Localization.Instance.Get ("TASK_COMPLETE");
		}
		else if (count == 1) {
			return string.Format (Localization.Instance.Get ("TASK_BATTERIES_CHARGE"), count);
		}
		else if (count < 5) {
			return string.Format (Localization.Instance.Get ("TASK_BATTERIES_CHARGE2"), count);
		}
		else {
			return string.Format (Localization.Instance.Get ("TASK_BATTERIES_CHARGE3"), count);
		}
	}
}
