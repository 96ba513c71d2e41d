/*
 * When the inherited trigger fires, either replaces the float ParamName with OpValue or adds
 * OpValue to it.
 */
using UnityEngine;

public class FloatParamEvent : ParameterEvent 
{
    public EParamOperate ParamOp = EParamOperate.SetToValue;
    public float OpValue = 0.0f;

	public override void ShootEvent(Animator animator)
	{
        switch (ParamOp)
        {
            case EParamOperate.SetToValue:
                animator.SetFloat(ParamName, OpValue);
                break;
            case EParamOperate.AdjustValue:
                {
                    // Adding accumulates: 2.0 with OpValue 0.5 becomes 2.5, and grows again on
                    // each later shot.
                    float val = animator.GetFloat(ParamName);
                    animator.SetFloat(ParamName, val + OpValue);
                }
                break;
            default:
                break;
        }
	}
}
