/*
 * Manages a fixed set of story-skill icon slots found among its children. Awake records each
 * slot's starting local position and then clears every slot. Adding a skill fills the first slot
 * that is not showing. Removing a skill clears the slot that holds its id. Both then repack the
 * showing slots into the recorded positions, so visible icons stay contiguous. Seal state and
 * clearing apply to every slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProtagStorySkillCtrl : MonoBehaviour
{

    public ProtagStorySkillCtrl() { }

    /// <summary>
    /// Slots in child order. This order decides which free slot is filled first and which recorded
    /// position each showing icon takes.
    /// </summary>
    private SkillIconStoryCtrl[] _arraySkillCtrls;
    private List<Vector3> _arrayPoints = new List<Vector3>(); 

    public void Awake()
    {
        // Positions are captured before ClearIcons runs, so they reflect the authored layout.
        // RelayoutIcon reuses them as the packed slot positions.
        _arraySkillCtrls = GetComponentsInChildren<SkillIconStoryCtrl>();
        SkillIconStoryCtrl ctrl = null;
        for (int i = 0; i < _arraySkillCtrls.Length; i++)
        {
            ctrl = _arraySkillCtrls[i];
            if (ctrl != null)
            {
                _arrayPoints.Add(ctrl.transform.localPosition);
            }
        }
        ClearIcons();
    }

    private SkillIconStoryCtrl GetActiveSkillCtrl()
    {
        SkillIconStoryCtrl result = null;
        // Returns the first slot that is not showing. If every slot is showing, the loop ends
        // holding the last slot. An empty array gives null.
        for (int i = 0; i < _arraySkillCtrls.Length; i++)
        {
            result = _arraySkillCtrls[i];
            if (result.IsShowing == false)
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// With no match, this returns null, so remove and fill calls for an unknown id change no icon.
    /// </summary>
    private SkillIconStoryCtrl GetSkillCtrl(int skillId)
    {
        SkillIconStoryCtrl result = null;
        for (int i = 0; i < _arraySkillCtrls.Length; i++)
        {
            result = _arraySkillCtrls[i];
            if (result.SkillId == skillId)
            {
                return result;
            }
        }
        return null;
    }

    public void AddSkillIconCtrl(int skillId, string IconName)
    {
        SkillIconStoryCtrl iconCtrl = GetActiveSkillCtrl();
        if (iconCtrl != null)
        {
            iconCtrl.Active();
            iconCtrl.SetIcon(skillId, IconName);
            RelayoutIcon();
        }
    }

    public void RemoveSkillIconCtrl(int skillId)
    {
        SkillIconStoryCtrl iconCtrl = GetSkillCtrl(skillId);
        if (iconCtrl != null)
        {
            iconCtrl.Clear();
            RelayoutIcon();
        }
    }

    private void RelayoutIcon()
    {
        int flags = 0;
        if (_arraySkillCtrls != null)
        {
            // Packs showing icons in child order. For example, with slots 0, 1 and 2 and slot 1
            // cleared, slot 0 keeps position 0 and slot 2 moves to position 1.
            for (int i = 0; i < _arraySkillCtrls.Length; i++)
            {
                SkillIconStoryCtrl ctrl = _arraySkillCtrls[i];
                if (ctrl != null && ctrl.IsShowing)
                {
                    ctrl.transform.localPosition = _arrayPoints[flags];
                    flags++;
                }
            }
        }
    }

    public void SetSkillFillPercent(int skillId, float percent)
    {
        SkillIconStoryCtrl iconCtrl = GetSkillCtrl(skillId);
        if (iconCtrl != null)
        {
            iconCtrl.SetFillPercent(percent);
        }
    }

    public void SetSealState(bool isSealed)
    {
        if (_arraySkillCtrls != null)
        {
            for (int i = 0; i < _arraySkillCtrls.Length; i++)
            {
                SkillIconStoryCtrl ctrl = _arraySkillCtrls[i];
                if (ctrl != null)
                {
                    ctrl.SetSealState(isSealed);
                }
            }
        }
    }

    public void ClearIcons()
    {
        for (int i = 0; i < _arraySkillCtrls.Length; i++)
        {
            SkillIconStoryCtrl iconCtrl = _arraySkillCtrls[i];
            if (iconCtrl != null)
            {
                iconCtrl.Clear();
            }
        }
    }
}
