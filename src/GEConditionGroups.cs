/*
 * Checks a list of condition groups as an OR. It passes when the list is empty or when any single
 * group's own check passes, stopping at the first that does.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GEConditionGroups
{
	public List<GameEventConditionGroup> ConditionGroups = new List<GameEventConditionGroup>();

	public GEConditionGroups()
	{
	}

	public bool Check()
	{
		if (ConditionGroups.Count == 0)
		{
			return true;
		}
		for (int g = 0; g < ConditionGroups.Count; ++g)
		{
			GameEventConditionGroup group = ConditionGroups[g];
			if(group.Check())
			{
				return true;
			}
		}
		return false;
	}
}
