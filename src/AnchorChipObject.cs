/*
 * Board object for an anchor chip: it can move but answers false to every selection, deletion,
 * boost, parasite and targeting check, and adds a chain sound when its delete plays.
 */
using UnityEngine;

public class AnchorChipObject : ChipObject
{
	public override bool CanSelected() { return false; }
	public override bool CanDeleted() { return false; }
	public override bool CanDeletedWithBonus() { return false; }
	public override bool CanSwapBoost() { return false; }
	public override bool CanBreakBoost() { return false; }
	public override bool CanRemoveBoost() { return false; }
	public override bool CanFindBoost() { return false; }
	public override bool CanParasited() { return false; }
	public override bool CanTargetSide() { return false; }
	public override bool CanTargetBonus() { return false; }
	public override bool CanMove() { return true; }

	public override void Initialize()
	{
		// Assigned before base.Initialize so the base call runs with the anchor data already in
		// place.
		ChipBase = new AnchorChipBase();
		base.Initialize();
	}

	public override void PlayDelete()
	{
		base.PlayDelete();

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CHAIN);
	}
}
