/********************************************************************************** 
* 文 件 名 ：MobSpriteAgent.cs  
* 文件注释： MobAgent的子类，角色的实现方式之一，运用的是Sprite系统
*
***********************************************************************************/
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class MobSpriteAgent : MobAgent
{
    /// <summary>
    /// Renderer whose color shows the weak state.
    /// </summary>
    private SpriteRenderer _sprite;

    protected override void DoAwake()
    {
        base.DoAwake();
        _sprite = GetComponent<SpriteRenderer>();
    }

    protected override void DoFixedUpdate()
    {
        base.DoFixedUpdate();
        // Properties must be set here, since IsDead is read without a null check.
        if (!Properties.IsDead)
            UpdatePosition(Time.fixedDeltaTime);
    }
    protected override void DoUpdate()
    {
        base.DoUpdate();
        if (Properties.IsDead)
        {
            DeadUpdate();
            return;
        }
        // 根据速度大小设置动画倍速，注意动作状态才设置
        AgentAnimator.SetFloat("moveSpeedFactor", Properties.MoveSpeedFactor);
        // 控制状态转换，这些状态都算动画状态
        UpdateCtrlState();
        // 皮肤方向更新
        UpdateFaceDirection();
    }
    public override void OnSpawn(CharProperties prop, Vector3 pos, int physicsLayer, int skillCapacity)
    {
        base.OnSpawn(prop, pos, physicsLayer, skillCapacity);
        _deadTimer = 0f;
        // White clears any weak tint left from earlier use.
        _sprite.color = Color.white;
    }

    protected override void OnWeak(bool isWeak)
    {
        base.OnWeak(isWeak);
        // Dark grey at 0.25 while weak, and plain white otherwise.
        _sprite.color = isWeak ? new Color(0.25f, 0.25f, 0.25f) : Color.white;
    }
    private void DeadUpdate()
    {
        _deadTimer += Time.deltaTime;
        // Same death timer as the Spine variant: FinishDying runs once MonsterDeadDuration is
        // exceeded.
        if (HasReachedDeadDuration)
            FinishDying();
    }
}
