/*
 * Writes the name and current value of every animator parameter to the Unity log on state entry,
 * on every update and on exit. Each call produces one message with one line per parameter.
 */
using UnityEngine;

public class AnimLogParameters : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        DoLog(animator);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        DoLog(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        DoLog(animator);
    }
    
    public void DoLog(Animator animator)
    {
        string paramText = string.Empty;
        // The text is built by string concatenation, one "name: value" line per parameter; with no
        // parameters, an empty message is logged.
        for (int i = 0; i < animator.parameterCount; ++i)
        {
            var param = animator.GetParameter(i);
            paramText += param.name + ": " + GetParamValueStr(animator, param) + "\n";
        }
        Debug.Log(paramText);
    }

    public string GetParamValueStr(Animator animator, AnimatorControllerParameter param)
    {
        switch (param.type)
        {
            case AnimatorControllerParameterType.Bool:
		    // Trigger parameters are read with GetBool, so they show True while set and not yet
		    // consumed.
		    case AnimatorControllerParameterType.Trigger:
                return animator.GetBool(param.name).ToString();
            case AnimatorControllerParameterType.Float:
                return animator.GetFloat(param.name).ToString();
            case AnimatorControllerParameterType.Int:
                return animator.GetInteger(param.name).ToString();
        }
        // Any other parameter type yields an empty value.
        return string.Empty;
    }
}
