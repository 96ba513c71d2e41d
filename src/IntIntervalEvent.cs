/*
 * Sets the int ParamName to StartValue on entering the interval and to EndValue on leaving it.
 */
using UnityEngine;

public class IntIntervalEvent : ParameterIntervalEvent 
{
    public int StartValue;
    public int EndValue;

    protected override void ShootEvent(Animator animator, bool valid)
    {
        animator.SetInteger(ParamName, valid ? StartValue : EndValue);
    }
}
