/*
 * Targeted ability that plays a sprite fx or a particle fx, chosen by IsSpriteFx, at the target or
 * the owner. FollowTarget attaches the effect to the target; otherwise it is placed once at a
 * position with a mirrored offset. With StopByAnim the returned fx id is registered on the owner.
 * AbilityCarrier.OnTakeOff uses the sprite name or particle id exposed here to release kept
 * effects.
 */
using UnityEngine;

public class PlayFxAbility : Ability_Targeted
{
	public PlayFxAbility(AbilityCarrier carrior, AbilityData_Targeted data) : base(carrior, data)
	{
	}

	public AData_PlayFx SrcData { get { return (AData_PlayFx)_data.Target; } }

	public bool IsSpriteFx { get { return SrcData.IsSpriteFx; } }

	public int ParcicleFxId { get { return SrcData.ParcicleFxId; } }

	public string SpriteFxName { get { return SrcData.SpriteFxName; } }

	public Vector2 Offset { get { return SrcData.Offset; } }

	public ECastDirection PlayDirecion { get { return SrcData.PlayDirecion; } }

	public bool FollowTarget { get { return SrcData.FollowTarget; } }

	public bool FollowFlip { get { return SrcData.FollowFlip; } }

	public bool StopByAnim { get { return SrcData.StopByAnim; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
		// Runs with a target, or without one only when the effect is not placed on the target and
		// follows the caster's direction.
		if(target || (!EffectOnTarget && PlayDirecion == ECastDirection.SameAsCaster))
		{
			// Defaults to true for direction modes not handled below; the value sets both the
			// offset sign and the flip of unattached effects.
			bool isLeft = true;
			switch(PlayDirecion)
			{
				case ECastDirection.SameAsCaster:
					isLeft = Owner.IsFacingRight;
					break;
				case ECastDirection.SameAsTarget:
					isLeft = target.IsFacingRight;
					break;
				case ECastDirection.FromCasterToTarget:
					isLeft = target.FeetPos.x - Owner.FeetPos.x > 0;
					break;
				default:
					break;
			}

			if(IsSpriteFx)
			{
				if(FollowTarget)
				{
					var id = target.PlayAttachedSpriteFx(SpriteFxName, Offset, FollowFlip);
					if(StopByAnim)
					{
						Owner.AddAnimStopableSpriteFx(id);
					}
				}
				else
				{
					// Offset.x is kept when isLeft is true and negated otherwise; for example,
					// offset (1, 0.5) becomes (-1, 0.5) when false.
					var fxOffsetPos = new Vector2((isLeft ? 1 : -1) * Offset.x, Offset.y);
					var fxPos = (EffectOnTarget ? target.FeetPos : Owner.FeetPos) + fxOffsetPos;
					var id = Singleton<SpriteFxManager>.Instance.PlaySpriteFx(SpriteFxName, fxPos, null, isLeft);
					if(StopByAnim)
					{
						Owner.AddAnimStopableSpriteFx(id);
					}
				}
			}
			else
			{
				if(FollowTarget)
				{
					var id = target.PlayAttachedFx(ParcicleFxId, Offset, FollowFlip);
					if(StopByAnim)
					{
						Owner.AddAnimStopableFx(id);
					}
				}
				else
				{
					var fxOffsetPos = new Vector2((isLeft ? 1 : -1) * Offset.x, Offset.y);
					var fxPos = (EffectOnTarget ? target.FeetPos : Owner.FeetPos) + fxOffsetPos;
					// Flips the scale on x by direction and passes the owner's name, a fixed label
					// and the fx id along with the request.
					var id = Singleton<FXManager>.Instance.PlayFx(ParcicleFxId, fxPos, new Vector3(isLeft ? 1 : -1, 1, 1), null, new string[]{Owner.name, "play fx ability", ParcicleFxId.ToString()});
					if(StopByAnim)
					{
						Owner.AddAnimStopableFx(id);
					}
				}
			}
		}
	}
}
