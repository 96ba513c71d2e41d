/*
 * Turns following on or off for a list of named NPCs. Each name is looked up in the stage, and any
 * FollowerNPC component found gets IsFollowing set to FollowUp; names with no object or component
 * are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class GE_NPCFollow : GameEvent
{
	public class FollowerInfo : JsonDataItem
	{
		public string NPCName = string.Empty;

		public FollowerInfo()
			: base()
		{}
	}

	public List<FollowerInfo> NPCInfos = new List<FollowerInfo>();
	public bool FollowUp = true;

	public GE_NPCFollow()
		: base()
	{
	}

	public override void Init(GameEventChain chain)
	{
		base.Init(chain);
	}

	public override void Active()
	{
		base.Active();
		foreach(FollowerInfo info in NPCInfos)
		{
			// The lookup group depends on the direction: NPC when starting to follow, Follower
			// when stopping.
			GameObject npcObj = Singleton<StageManager>.Instance.GetNPCGameObject(info.NPCName, FollowUp ? "NPC" : "Follower");
			if(npcObj)
			{
				FollowerNPC npcFollower = npcObj.GetComponent<FollowerNPC>();
				if(npcFollower)
				{
					npcFollower.IsFollowing = FollowUp;
				}
			}
		}
		OnFinish();
	}

	public void AddNPC()
	{
		NPCInfos.Add(new FollowerInfo());
	}

	public void RemoveNPC(int index)
	{
		if(index >= 0 && index < NPCInfos.Count)
		{
			NPCInfos.RemoveAt(index);
		}
	}
}
