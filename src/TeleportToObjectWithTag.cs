/*
 * Ability that teleports the owner to the nearest tagged object whose name matches the configured
 * name, with or without Unity's clone suffix. It then fires the after-teleport combat event and
 * can remove the object as a bullet or end it as a summon.
 */
using UnityEngine;

public class TeleportToObjectWithTag : Ability
{
    string ObjCloneName = string.Empty;
	public TeleportToObjectWithTag(AbilityCarrier carrior, AbilityData data) : base(carrior, data)
	{
        // Cached once because instantiated copies carry the "(Clone)" suffix Unity appends, so
        // both names are matched below.
        ObjCloneName = ObjectName + "(Clone)";
	}

	public AData_TeleportToObjectWithTag SrcData { get { return (AData_TeleportToObjectWithTag)_data.Target; } }

	public string TagName { get { return SrcData.TagName; } }

    public string ObjectName { get { return SrcData.ObjectName; } }

    public bool RecycleTarget { get { return SrcData.RecycleTarget; } }

    public bool TargetIsBullet { get { return SrcData.TargetIsBullet; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
		float minDist = float.PositiveInfinity;
		GameObject targetObj = null;
        var pos = Owner.FeetPos;
        
		GameObject[] foundObjs = GameObject.FindGameObjectsWithTag(TagName);
		foreach(GameObject go in foundObjs)
		{
            if (go.name == ObjCloneName || go.name == ObjectName)
            {
                // Ignores z by copying the object's own z into the comparison point; the squared
                // planar length is enough to pick the nearest.
                var delta = go.transform.position - new Vector3(pos.x, pos.y, go.transform.position.z);
                var planeDist = delta.x * delta.x + delta.y * delta.y;
                if (minDist > planeDist)
                {
                    minDist = planeDist;
                    targetObj = go;
                }
            }
            
		}

        // When no object matches, nothing happens.
        if (targetObj)
        {
            Owner.TeleportToPosition(targetObj.transform.position, false);
            // Fires AfterTeleportAbility on the owner's ability manager so abilities responding to
            // the teleport run.
            Owner.AbilityMgr.ResponseCombatEvent(ECombatEventType.AfterTeleportAbility);
            // RecycleTarget removes the reached object as a bullet or ends its summon life, as
            // chosen by TargetIsBullet.
            if (RecycleTarget)
            {
                if (TargetIsBullet)
                {
                    Singleton<BattleManager2D>.Instance.RemoveBullet(targetObj);
                }
                else
                {
                    Singleton<BattleManager2D>.Instance.EndSummonObjectLife(targetObj);
                }
            }
        }
	}
}
