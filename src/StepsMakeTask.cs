/*
 * Tracks steps made against a limit; reset zeroes the count and the description shows how many
 * steps remain.
 */
using System;

[Serializable]
public class StepsMakeTask : LevelTask {
	public int		steps;
	public int		stepsLimit;

	public StepsMakeTask () {
		TaskType = E_LevelTaskType.StepsMake;
	}

	public override bool IsComplete () {
		if (steps >= stepsLimit) {
			return true;
		}
		return false;
	}

	public override void Reset () {
		steps = 0;
	}

	public override string GetDescription () {
		// For example, a limit of 20 with 15 made leaves 5, which falls to the third key;
		// remaining counts of 1 and of 2–4 use the first and second keys.
		int		count = stepsLimit - steps;

		if (IsComplete ()) {
			return Localization.Instance.Get ("TASK_COMPLETE");
		}
		else if (count == 1) {
			return string.Format (Localization.Instance.Get ("TASK_STEPS_MAKE"), count);
		}
		else if (count < 5) {
			return string.Format (Localization.Instance.Get ("TASK_STEPS_MAKE2"), count);
		}
		else {
			return string.Format (Localization.Instance.Get ("TASK_STEPS_MAKE3"), count);
		}
	}
}
