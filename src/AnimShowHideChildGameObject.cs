/*
 * Activates or deactivates every GameObject in one named group of the ChildGameObjects component
 * on the animator's object, when the trigger built from StartTime returns a value. OnStateEnter
 * resets the trigger, caches the component and polls once, and OnStateUpdate keeps polling.
 * DoShowHide applies the Show or Hide choice.
 */
using UnityEngine;

public class AnimShowHideChildGameObject : StateMachineBehaviour
{
    private AnimOneShotTrigger _trigger;
    private ChildGameObjects _childGameObjects;

    public enum ESelectType
    {
        None = 0,
        Show = 1,
        Hide = 2,
    }

    public string GroupName = string.Empty;
    [Range(0, 1)]
    public float StartTime;
    public ESelectType ShowOrHide = ESelectType.None;

    private void Awake()
    {
        _trigger = new AnimOneShotTrigger(this.StartTime, true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();
        if (!_childGameObjects)
            _childGameObjects = animator.gameObject.GetComponent<ChildGameObjects>();

        // With None the trigger is never polled.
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

            ObjectList objList;
            // A missing component, a null group table or an unknown GroupName all skip silently.
            // Destroyed entries in the list are skipped one by one.
            if (_childGameObjects
                && _childGameObjects.ChildGroups != null
                && _childGameObjects.ChildGroups.TryGetValue(GroupName, out objList))
            {
                foreach (GameObject go in objList.CurrentList)
                {
                    if (go)
                    {
                        go.SetActive(doShow);
                    }
                }
            }
        }
    }
}
