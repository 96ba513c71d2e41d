/*
 * Tracks reward pickups spawned through the object pool. The spawn methods build a path of the
 * form Prefabs/Misc/<name> and queue pool orders, and OnRewardObjReturn activates each result and
 * registers it in DropRewards. Each DoUpdate returns to the pool any reward flagged
 * IsWaitingForRecycle or staged by ClearAll. Because the pool serves orders in its LateUpdate, a
 * reward joins DropRewards a frame or more after the spawn call.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RewardManager : ManagerSingleton<RewardManager>
{
    //******************************* data field **************************
    private HashSet<DropRewardTrigger> _dropRewards = new HashSet<DropRewardTrigger>();          //世界内的掉落物
    /// <summary>
    /// Stages rewards for removal so that DropRewards is never changed while it is enumerated.
    /// </summary>
    private HashSet<DropRewardTrigger> _obsRewards = new HashSet<DropRewardTrigger>();          //需要在世界中被移除的
    /// <summary>
    /// Shared by both spawn methods; setting Length to 0 empties it before each path is built.
    /// </summary>
    private StringBuilder _pathBuilder = new StringBuilder();       //用于拼接路径

    //****************************** public properties *******************************
    public HashSet<DropRewardTrigger> DropRewards { get { return _dropRewards; } }

    //***************************** private method ************************************
    
    protected override bool InitExecute()
    {
        this.IsUpdating = true;
        return true;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Recycling runs after the base update on every managed update.
        RecycleAllObsRewards();
    }

    /// <summary>
    /// 生成掉落物
    /// </summary>
    /// <param name="rewardPrefabName"></param>
    /// <param name="position"></param>
    public void SpawnDropReward(string rewardPrefabName, Vector2 position)
    {
        // A null or empty name spawns nothing.
        if (string.IsNullOrEmpty(rewardPrefabName))
        {
            return;
        }

        _pathBuilder.Length = 0;
        _pathBuilder.Append("Prefabs/Misc/");
        _pathBuilder.Append(rewardPrefabName);

        // The Vector2 position converts to a Vector3 with z 0, and null rotation and scale keep
        // the prefab's values.
        ManagerRoot.Instance.ObjPool.OrderObject(_pathBuilder.ToString(),
            OnRewardObjReturn,
            null,
            position,
            null,
            null);
    }

    /// <summary>
    /// 生成战斗时掉落物
    /// </summary>
    /// <param name="rewardPrefabName"></param>
    /// <param name="position"></param>
    public void SpawnDropReward_CombatCap(string rewardPrefabName, Vector2 position,Vector2 direction,int soul)
    {
        if (string.IsNullOrEmpty(rewardPrefabName))
        {
            return;
        }

        _pathBuilder.Length = 0;
        _pathBuilder.Append("Prefabs/Misc/");
        _pathBuilder.Append(rewardPrefabName);

        // The soul amount and direction travel with the order and are applied in
        // OnRewardObjReturn.
        var info = new OrderInfo_Reward(soul, direction);
        ManagerRoot.Instance.ObjPool.OrderObject(_pathBuilder.ToString(),
            OnRewardObjReturn,
            info,
            position,
            null,
            null);
    }

    /// <summary>
    /// 掉落物生成结束并通过对象池回调事件，初始化掉落物初始信息
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="info"></param>
    public void OnRewardObjReturn(GameObject obj, OrderInfo info)
    {
        // An object without a DropRewardTrigger is sent back to the pool instead of being
        // registered.
        var rt = obj.GetComponent<DropRewardTrigger>();
        if (rt)
        {
            // Pooled instances come back inactive, so activation happens here.
            obj.SetActive(true);
            if(info!=null)
                if(info is OrderInfo_Reward)
                {
                    rt.Soul = ((OrderInfo_Reward)info).Num;
                    rt.Direction = ((OrderInfo_Reward)info).Direction;
                }
            // DropRewards is a set, so registering the same trigger twice keeps a single entry.
            DropRewards.Add(rt);
        }
        else
            ManagerRoot.Instance.ObjPool.RecycleObject(obj);
    }

    /// <summary>
    /// 回收所有掉落物
    /// </summary>
    public void ClearAll()
    {
        // The rewards are only staged here; they go back to the pool on the next DoUpdate.
        foreach (var v in DropRewards)
        {
            _obsRewards.Add(v);
        }
        DropRewards.Clear();
    }


    //*********************** private ***********************
    private void RecycleAllObsRewards()
    {
        // Flagged rewards are gathered first and removed in a second pass, since DropRewards
        // cannot change during this foreach.
        foreach (var v in this.DropRewards)
        {
            if (v.IsWaitingForRecycle)
            {
                _obsRewards.Add(v);
            }
        }

        foreach (var v in _obsRewards)
        {
            DropRewards.Remove(v);
            ManagerRoot.Instance.ObjPool.RecycleObject(v.gameObject);
        }

        // Clearing the staging set keeps a reward from being recycled twice on later updates.
        _obsRewards.Clear();
    }
}
