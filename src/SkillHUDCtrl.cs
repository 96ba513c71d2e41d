/*
 * Manages the normal-skill icon slots found among its children. Awake collects the slots and
 * clears them. Adding a skill fills the first slot not showing, while removal and cooldown fill
 * find the slot by skill id. Unlike the story-skill slots, icons keep their authored positions and
 * are never repacked. Seal state and clearing apply to every slot.
 */
using UnityEngine;

public class SkillHUDCtrl : UIBase
{
    public SkillHUDCtrl()
    { }

    private SkillIconCtrl2[] _arraySkillCtrls;

    public void Awake()
    {
        _arraySkillCtrls = GetComponentsInChildren<SkillIconCtrl2>();
        ClearIcons();
    }

    private SkillIconCtrl2 GetActiveSkillCtrl()
    {
        SkillIconCtrl2 result = null;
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
    /// An unknown id returns null.
    /// </summary>
    private SkillIconCtrl2 GetSkillCtrl(int skillId)
    {
        SkillIconCtrl2 result = null;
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
        // The slot is activated before its icon and id are set, so GetSkillCtrl can find it by id
        // afterwards.
        SkillIconCtrl2 iconCtrl = GetActiveSkillCtrl();
        if (iconCtrl != null)
        {
            iconCtrl.Active();
            iconCtrl.SetIcon(skillId, IconName);
        }
    }

    public void RemoveSkillIconCtrl(int skillId)
    {
        SkillIconCtrl2 iconCtrl = GetSkillCtrl(skillId);
        if (iconCtrl != null)
        {
            // Clearing makes the slot available again for the next AddSkillIconCtrl.
            iconCtrl.Clear();
        }
    }

    public void SetSkillFillPercent(int skillId, float percent)
    {
        SkillIconCtrl2 iconCtrl = GetSkillCtrl(skillId);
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
                SkillIconCtrl2 ctrl = _arraySkillCtrls[i];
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
            SkillIconCtrl2 iconCtrl = _arraySkillCtrls[i];
            if (iconCtrl != null)
            {
                iconCtrl.Clear();
            }
        }
    }
}
