/*
 * Each time the object is enabled, rewinds its default animation to the first frame, and sets
 * IsReset one frame later. Disabling clears the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResetAnimation : MonoBehaviour {
    public Animation CurrAnimation;

    public bool IsReset;

    private void OnEnable()
    {
        StartCoroutine(ResetAnim());
    }

    IEnumerator ResetAnim()
    {
        string cllipName = CurrAnimation.clip.name;
        AnimationState state = CurrAnimation[cllipName];
        CurrAnimation.Play(cllipName);
        // Sampling at time zero poses the object at the clip's first frame.
        state.time = 0;
        CurrAnimation.Sample();
        state.enabled = false;
        CurrAnimation.Play();

        // Waits one frame, so IsReset stays false until then.
        yield return null;
        IsReset = true;
    }

    private void OnDisable()
    {
        IsReset = false;
    }
}
