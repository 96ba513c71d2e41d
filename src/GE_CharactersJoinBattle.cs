/*
 * Puts named scene NPCs into battle as monsters, forces the listed spawn triggers to spawn, and
 * finishes in the same call. Each joiner is looked up under the NPC tag, and only a MobAgent
 * joins; other objects and missing names are skipped. AddNPC, RemoveNPC, AddSpawnTrigger and
 * RemoveSpawnTrigger edit the two lists, and the Remove methods ignore out-of-range indexes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

//npc加入战斗
public class GE_CharactersJoinBattle : GameEvent
{
    public bool FirstOneIsBoss = false;     //将第一个设为boss
    public bool ForceSetupBattleRect = false; //强制设置战斗区域,无论玩家的位置是否在地图外
    public List<JoinBattleInfo> BattleJoinerInfos = new List<JoinBattleInfo>();
    public List<SpawnTriggerInfo> SpawnTriggerInfos = new List<SpawnTriggerInfo>();

    public override void Active()
    {
        base.Active();

        // The boss flag belongs to the first list entry, not to the first NPC that actually joins.
        // firstOne is cleared after every entry, so if entry 0 is missing, entries 1 and 2 join
        // without boss status.
        bool firstOne = true;
        foreach (var c in BattleJoinerInfos)
        {
            GameObject npcObj = Singleton<StageManager>.Instance.GetNPCGameObject(c.NPCName, "NPC");
            if (npcObj)
            {
                BaseAgent agent = npcObj.GetComponent<BaseAgent>();
                MobAgent mobAgent = agent as MobAgent;
                if (mobAgent)
                {
                    Singleton<BattleManager2D>.Instance.AgentJoinBattle(mobAgent, c.MonsterConfigId, ESideCode.Monster, firstOne ? FirstOneIsBoss : false);
                }
            }
            firstOne = false;
        }

        foreach (var s in SpawnTriggerInfos)
        {
            // The same ForceSetupBattleRect value is passed to every trigger.
            Singleton<StageManager>.Instance.ForceSpawnTriggersDoSpawning(s.SpawnTriggerName, ForceSetupBattleRect);
        }

        OnFinish();
    }

    public void AddNPC()
    {
        BattleJoinerInfos.Add(new JoinBattleInfo());
    }

    public void RemoveNPC(int index)
    {
        if (index >= 0 && index < BattleJoinerInfos.Count)
        {
            BattleJoinerInfos.RemoveAt(index);
        }
    }

    public void AddSpawnTrigger()
    {
        SpawnTriggerInfos.Add(new SpawnTriggerInfo());
    }

    public void RemoveSpawnTrigger(int index)
    {
        if (index >= 0 && index < SpawnTriggerInfos.Count)
        {
            SpawnTriggerInfos.RemoveAt(index);
        }
    }

}
