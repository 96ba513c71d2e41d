/*
 * Sets the bool ParamName to SetToValue whenever the inherited trigger fires.
 */
using UnityEngine;

public class BoolParamEvent : ParameterEvent 
{
    public bool SetToValue;

    public override void ShootEvent(Animator animator)
    {
        animator.SetBool(ParamName, SetToValue);
    }
}
