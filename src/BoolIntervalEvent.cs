/*
 * Sets the bool ParamName to WhenValid while inside the interval and to its opposite after
 * leaving.
 */
using UnityEngine;

public class BoolIntervalEvent : ParameterIntervalEvent 
{
    public bool WhenValid = true;

    protected override void ShootEvent(Animator animator, bool valid)
    {
        animator.SetBool(ParamName, valid ? WhenValid : !WhenValid);
    }
}
