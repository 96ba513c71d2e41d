/*
 * For each listed tag name, fetches the stage's set of objects under that fx tag and activates or
 * deactivates every one per ShowUp, skipping null entries. The add and remove helpers edit the
 * name list.
 */
using UnityEngine;
using System.Collections.Generic;
public class GE_ShowHideFxTagObjects : GameEvent
{
	public bool ShowUp = false;
	public List<string> ObjectNames = new List<string>();

	public GE_ShowHideFxTagObjects()
	{
	}

	public override void Active()
	{
		base.Active();
		foreach(string objName in ObjectNames)
		{
			HashSet<GameObject> gameObjects = Singleton<StageManager>.Instance.GetFxTagGameObjects(objName);
			foreach(GameObject goj in gameObjects)
			{
				if(goj != null)
				{
					goj.SetActive(ShowUp);
				}
			}
		}
		OnFinish();
	}

	public void AddFx()
	{
		ObjectNames.Add(string.Empty);
	}

	public void RemoveFx(int index)
	{
		if(index >= 0 && index < ObjectNames.Count)
		{
			ObjectNames.RemoveAt(index);
		}
	}
}
