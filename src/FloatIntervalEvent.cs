/*
 * Sets the float ParamName to StartValue on entering the interval and to EndValue on leaving it.
 */
using UnityEngine;

public class FloatIntervalEvent : ParameterIntervalEvent 
{
    public float StartValue = 1.0f;
    public float EndValue;

    protected override void ShootEvent(Animator animator, bool valid)
    {
        animator.SetFloat(ParamName, valid ? StartValue : EndValue);
    }
}
