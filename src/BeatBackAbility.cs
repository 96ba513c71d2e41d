/*
 * Targeted knockback ability that forcibly moves the target with a start speed fixed at
 * construction.
 */
using UnityEngine;

public class BeatBackAbility : Ability_Targeted
{
	private float _startSpeed = 0;
	public BeatBackAbility(AbilityCarrier carrior, AbilityData_Targeted data) : base(carrior, data)
	{
		// Average speed, doubled when FallOff is set; for example, 3 units over 0.5 s gives 6, or
		// 12 with FallOff.
		_startSpeed = (MoveDistance / MoveDuration) * (FallOff ? 2 : 1);
	}

	public AData_BeatBack SrcData { get { return (AData_BeatBack)_data.Target; } }

	public float MoveDistance { get { return SrcData.MoveDistance; } }

	public float MoveDuration { get { return SrcData.MoveDuration; } }

	public bool FallOff { get { return SrcData.FallOff; } }

	public bool UseCasterDirection { get { return SrcData.UseCasterDirection; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
        if (Owner && !Owner.IsDead && target && target.CanBeForceblyMoved)
		{
            // With UseCasterDirection the owner's facing is used; otherwise the value is true when
            // the target stands to the right of the owner.
            var isFacingLeft = UseCasterDirection ? Owner.IsFacingRight : target.FeetPos.x - Owner.FeetPos.x > 0;
			target.NewForciblyMove(_startSpeed, FallOff, MoveDuration, isFacingLeft);
		}
	}
}
