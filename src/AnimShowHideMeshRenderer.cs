/*
 * Enables or disables every Renderer listed by the RendererList on the animator's object when the
 * trigger built from StartTime returns a value, so objects stay active while their drawing is
 * switched. Enter resets the trigger, caches the RendererList and polls once, and Update polls
 * every frame.
 */
using UnityEngine;

public class AnimShowHideMeshRenderer : StateMachineBehaviour
{
    public enum ESelectType
    {
        None = 0,
        Show = 1,
        Hide = 2,
    }

    [Range(0, 1)]
    public float StartTime;
    public ESelectType ShowOrHide = ESelectType.None;

    private AnimOneShotTrigger _trigger;
    private RendererList _childRenderes;

    private void Awake()
    {
        _trigger = new AnimOneShotTrigger(this.StartTime, true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();
        if (!_childRenderes)
            _childRenderes = animator.gameObject.GetComponent<RendererList>();

        if (this.ShowOrHide != ESelectType.None)
        {
            bool? shouldActive = _trigger.Update(animatorStateInfo.normalizedTime);
            if (shouldActive.HasValue)
            {
                this.DoShowHide();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (this.ShowOrHide != ESelectType.None)
        {
            bool? shouldActive = _trigger.Update(animatorStateInfo.normalizedTime);
            if (shouldActive.HasValue)
            {
                this.DoShowHide();
            }
        }
    }

    private void DoShowHide()
    {
        if (this.ShowOrHide != ESelectType.None)
        {
            bool doShow = this.ShowOrHide == ESelectType.Show;

            // Nothing happens if the object has no RendererList or its Renderes list is null.
            if (_childRenderes && _childRenderes.Renderes != null)
            {
                foreach (Renderer renderer in _childRenderes.Renderes)
                {
                    renderer.enabled = doShow;
                }
            }
        }
    }
}
