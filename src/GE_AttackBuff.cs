/*
 * Adds a pre-buff with the set id, duration and stack count to the player's current agent, then
 * finishes at once; a stack count of zero adds nothing.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_AttackBuff : GameEvent
{
    public int BuffId = 0;
    public float Duration = 1f;
    public int StackCount = 1;

    public override void Active()
    {
        base.Active();
        if(StackCount != 0)
        {
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.AddPreBuff(BuffId, Duration, StackCount, false);
        }

        OnFinish();
    }
}
