/*
 * Reports agents entering and leaving this trigger volume to every linked TrapEffectHolder, which
 * keeps the per-agent entry count. With IsPlayerOnly set, entry is reported only for the player's
 * current agent.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class TrapTrigger : MonoBehaviour
{
    /// <summary>
    /// 是否仅玩家触发
    /// </summary>
    public bool IsPlayerOnly = false;
    // 关联陷阱触发器
    public List<TrapEffectHolder> LinkedHolders = new List<TrapEffectHolder>();
    // 碰撞盒
    private Collider2D _collider;

    void Start()
    {
        _collider = GetComponent<Collider2D>();
        // Start forces the collider into trigger mode and puts the object on the global trigger
        // layer.
        _collider.isTrigger = true;
        gameObject.layer = Singleton<ManagerRoot>.Instance.GlobalCfg.TriggerLayerId;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        BaseAgent agent = null;
        if (IsPlayerOnly)
        {
            if (Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
            {
                // A player collider is mapped to the player controller's current agent rather than
                // looked up from the collider's object.
                agent = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
            }
        }
        else
        {
            agent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(collision.gameObject);
        }
        if (agent)
        {
            AgentEnterOrLeave(agent, true);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        BaseAgent agent = null;
        if (IsPlayerOnly && Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
        {
            // On exit a player collider maps to the current player agent, and any other collider
            // is looked up through GetAgentWithGameObject.
            agent = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
        }
        else
        {
            agent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(collision.gameObject);
        }
        if (agent)
        {
            AgentEnterOrLeave(agent, false);
        }
    }

    /// <summary>
    /// 角色进入或离开
    /// </summary>
    public void AgentEnterOrLeave(BaseAgent agent, bool enter)
    {
        // Every non-null linked holder receives the same call, so one trigger can feed several
        // holders and one holder's count can come from several triggers.
        for (int i = 0; i < LinkedHolders.Count; ++i)
        {
            TrapEffectHolder trap = LinkedHolders[i];
            if (trap)
            {
                trap.AgentEnterZone(agent, enter);
            }
        }
    }
}
