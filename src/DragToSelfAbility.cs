/*
 * Targeted ability that drags a movable target toward a point offset from the owner's feet, over a
 * set duration. The offset can be jittered, mirrored by facing and clamped by distance.
 */
using System;
using UnityEngine;

public class DragToSelfAbility : Ability_Targeted
{
	public DragToSelfAbility(AbilityCarrier carrior, AbilityData_Targeted data) : base(carrior, data)
	{
	}

	public AData_DragToSelf SrcData { get { return (AData_DragToSelf)_data.Target; } }

	public Vector2 Offset { get { return SrcData.OffSet; } }

	public Vector2 OffsetRandomly { get { return SrcData.OffsetRandomly; } }

	public bool RelativeFaceDirection { get { return SrcData.RelativeFaceDirection; } }

	public float Duration { get { return SrcData.Duration; } }

	public float DistanceLimit { get { return SrcData.DistanceLimit; } }
    
	protected override void DoTrigger(BaseAgent target = null)
	{
		if(target && target.CanBeForceblyMoved)
		{
            // Jitter is drawn per axis from -OffsetRandomly to +OffsetRandomly.
            var offset = Offset + new Vector2(UnityEngine.Random.Range(-OffsetRandomly.x, OffsetRandomly.x), UnityEngine.Random.Range(-OffsetRandomly.y, OffsetRandomly.y));
            if(RelativeFaceDirection)
			{
				// Mirrors the horizontal offset when the owner faces left.
				offset.x = Owner.IsFacingRight ? offset.x : -offset.x;
			}
			var destPos = Owner.FeetPos + offset;
			var delta = destPos - target.FeetPos;
			// Compares squared lengths to avoid a square root; for example, a limit of 2 with a
			// 5-unit gap moves the target only 2 units toward the destination. A non-positive
			// limit disables clamping.
			if(DistanceLimit > 0 && delta.sqrMagnitude > DistanceLimit * DistanceLimit)
			{
                delta = delta.normalized * DistanceLimit;
				destPos = target.FeetPos + delta;
			}
            target.BeForciblyDragTo(destPos, Duration);

		}
	}
}
