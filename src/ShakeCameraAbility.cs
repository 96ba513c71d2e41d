/// <summary>
/// Ability that shakes the camera with the configured amount, frequency, duration and fall-off when
/// a camera controller is present, ignoring the target.
/// </summary>
public class ShakeCameraAbility : Ability
{
	public ShakeCameraAbility(AbilityCarrier carrior, AbilityData data) : base(carrior, data)
	{
	}

	public AData_ShakeCamera SrcData { get { return (AData_ShakeCamera)_data.Target; } }

	public float Amount { get { return SrcData.Amount; } }

	public float Frequence { get { return SrcData.Frequence; } }

	public float Duration { get { return SrcData.Duration; } }

	public bool FallOff { get { return SrcData.FallOff; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
	    if (Singleton<ManagerRoot>.Instance.CameraCtrl)
	    {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraShake(Amount, Frequence, Duration, FallOff);
	    }
	}
}
