/*
 * Pulses this object's scale while a module entry checks as valid, and resets it to one otherwise;
 * Start makes the curve ping-pong past its end, so evaluating real time keeps it oscillating.
 */
using UnityEngine;

public class CheckNewModule_Scale : MonoBehaviour
{
    public ENewModule CheckModule;
    public int CheckId;
    public AnimationCurve Curve;
    public float MinScale = 1;

    void Start ()
    {
        Curve.postWrapMode = WrapMode.PingPong;
    }

    public void Clear()
    {
        CheckModule = ENewModule.None;
        CheckId = 0;
    }
    private void Update()
    {
        bool valid = false;
        if (CheckId > 0)
        {
            valid = Singleton<GameInfo>.Instance.CheckValidModule(CheckModule, CheckId);
        }
        else
        {
            valid = Singleton<GameInfo>.Instance.CheckValidModule(CheckModule);
        }

        if(valid)
        {
            // Scale is the curve value plus one on every axis, so a curve value of 0 keeps normal
            // size and 0.2 gives 1.2.
            transform.localScale = Vector3.one * (Curve.Evaluate(Time.realtimeSinceStartup) + 1);
        }
        else
        {
            transform.localScale = Vector3.one;
        }

    }
}
