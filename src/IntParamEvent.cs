/*
 * When the inherited trigger fires, either sets the int ParamName to OpValue or increases it by
 * OpValue; other operations change nothing.
 */
using UnityEngine;

public class IntParamEvent : ParameterEvent 
{
    public EParamOperate ParamOp;
    public int OpValue = 0;

    public override void ShootEvent(Animator animator)
    {
        switch (ParamOp)
        {
            case EParamOperate.SetToValue:
                animator.SetInteger(ParamName, OpValue);
                break;
            case EParamOperate.AdjustValue:
                {
                    // Example: 3 with OpValue -1 becomes 2.
                    int val = animator.GetInteger(ParamName);
                    animator.SetInteger(ParamName, val + OpValue);
                }
                break;
            default:
                break;
        }
    }
}
