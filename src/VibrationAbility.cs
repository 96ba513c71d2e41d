/*
 * Ability that sets controller vibration for player one from the configured left and right motor
 * strengths and duration, ignoring target and owner.
 */
using UnityEngine;

public class VibrationAbility : Ability
{
	public VibrationAbility(AbilityCarrier carrier, AbilityData data) : base(carrier, data)
	{
	}

	public AData_Vibration SrcData { get { return (AData_Vibration)_data.Target; } }

	public float LeftMotor { get { return SrcData.LeftMotor; } }

	public float RightMotor { get { return SrcData.RightMotor; } }

	public float Duration { get { return SrcData.Duration; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
		Singleton<UIManager>.Instance.UIInputSystem.XInteraction.SetVibration(LeftMotor, RightMotor, Duration, EPlayerIndex.One);
	}
}
