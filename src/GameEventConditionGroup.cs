/*
 * A group is an AND of its conditions: it passes when empty or when every condition passes,
 * stopping at the first failure.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameEventConditionGroup : JsonDataItem 
{
	public List<GameEventCondition> Conditions = new List<GameEventCondition>();

	public GameEventConditionGroup()
		: base()
	{}

	public bool Check()
	{
		if (Conditions.Count == 0)
		{
			return true;
		}
		for (int i = 0; i < Conditions.Count; ++i)
		{
			GameEventCondition cond = Conditions[i];
			if (!cond.Check())
			{
				return false;
			}
		}
		return true;
	}
}
