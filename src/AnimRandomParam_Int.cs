/*
 * Sets ParamName to Random.Range(RandomStart, RandomEnd), whose int form excludes RandomEnd: 1 and
 * 4 give 1, 2 or 3.
 */
using UnityEngine;

public class AnimRandomParam_Int : ParameterEvent
{
    public int RandomStart;
    public int RandomEnd;

    public override void ShootEvent(Animator animator)
    {
        int rand = Random.Range(RandomStart, RandomEnd);
        animator.SetInteger(ParamName, rand);
    }
}
