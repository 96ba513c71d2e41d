/*
 * Spawns a prefab near the owner's feet for a set duration through BattleManager2D and ignores any
 * target.
 */
using UnityEngine;

public class SummonObjectAbility : Ability
{
    public SummonObjectAbility(AbilityCarrier carrior, AData_SummonObject data) : base(carrior, data)
    {
    }

    public AData_SummonObject SrcData
    {
        get
        {
            return (AData_SummonObject)this._data.Target;
        }
    }

    public string PrefabPath
    {
        get
        {
            return this.SrcData.PrefabPath;
        }
    }

    public Vector2 Offset
    {
        get
        {
            return this.SrcData.Offset;
        }
    }

    public Vector2 OffsetRandom
    {
        get
        {
            return this.SrcData.OffsetRandom;
        }
    }

    public float Duration
    {
        get
        {
            return this.SrcData.Duration;
        }
    }

    public bool InheritFaceDiretion
    {
        get
        {
            return this.SrcData.InheritFaceDiretion;
        }
    }

    protected override void DoTrigger(BaseAgent target = null)
    {
        // PrefabPath is relative to the "Prefabs/" folder.
        string path = "Prefabs/" + this.PrefabPath;
        // The offset is combined with the owner's local scale through XMath.MultiplyVec2, then
        // varied by OffsetRandom through XMath.RandomVector2. Owner is used with no null check.
        Vector2 center = this.Owner.FeetPos + XMath.MultiplyVec2(this.Offset, this.Owner.transform.localScale);
        center = XMath.RandomVector2(center, this.OffsetRandom);
        // With InheritFaceDiretion the object takes the owner's facing; otherwise true is passed.
        Singleton<BattleManager2D>.Instance.SummonGameObject(path, center, this.Duration, this.InheritFaceDiretion ? this.Owner.IsFacingRight : true);
    }
}
