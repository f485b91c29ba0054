/*
 * Base for level goals; the shown subclasses set TaskType in their constructors and supply
 * completion, reset and description logic.
 */
using System;

[Serializable]
public abstract class LevelTask {
	public E_LevelTaskType		TaskType	{ get; protected set; }

	public abstract bool IsComplete ();

	public abstract void Reset ();

	public abstract string GetDescription ();
}
