/*
 * Targeted ability that sets an animation parameter on the target, using the name, type, value and
 * duration from its data.
 */
using UnityEngine;

public class ActAnimationAbility : Ability_Targeted
{
	public ActAnimationAbility(AbilityCarrier carrier, AbilityData_Targeted data) : base(carrier, data)
	{
	}

	public AData_ActAnimation SrcData { get { return (AData_ActAnimation)_data.Target; } }

	public string ParamName { get { return SrcData.ParamName; } }

	public EParamType ParamType { get { return SrcData.ParamType; } }

	public float Value { get { return SrcData.Value; } }

	public float Duration { get { return SrcData.Duration; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
		// Skipped when there is no target or the parameter name is null or empty.
		if(target && !string.IsNullOrEmpty(ParamName))
		{
			target.SetAnimationParameter(ParamName, ParamType, Value, Duration);
		}
	}
}
