/*
 * Runs a shield as a three-state machine. Normal recovers after a delay since the last hit, and a
 * drop to zero switches to Breaked. The break timer's limit switches to Rebuilding, and reaching
 * full capacity returns to Normal. Transitions happen inside the CurrShieldValue setter and the
 * break timer callback, so anything that writes the value can change state. A trailing
 * FollowerValue shadows the shield for the UI: it jumps up with the shield, holds after damage,
 * then drains toward it. Init must run before Update to set capacity, timings and the starting
 * value.
 */
using System;
using UnityEngine;

/// <summary>
/// 护盾状态机：
/// 1.当生成时，人物拥有自己的护盾，按恢复速率回复，受到伤害后延迟一段时间才继续回复
/// 2.当护盾降到0时，碎盾，进入打断状态
/// 3.打断状态持续一段时间后，护盾开始重建，回复护盾到上限，重建护盾时不能继续碎盾
/// </summary>
public class ShieldProperty
{
    public int Capacity;
    public float FollowerDelay = 1f;    //Shield for UI
    public float RebuildSpeed;
    public float RecoverRate; //the shield value needs to be recovered per second
    private float _currShieldValue;
    private float _followerValue;
    public float FollowSpeed;
    private System.Action _onBreaking;
    private System.Action _onStartRebuilding;
    private System.Action _onFinishRebuilding;
    private System.Action<int, int> _onValueChange;
    /// <summary>
    /// 存储本项属性的“变化/恢复/降低 计时器”
    /// </summary>
    private BaseTimer _breakTimer = new BaseTimer();
    private BaseTimer _recoverTimer = new BaseTimer();
    private BaseTimer _followerTimer = new BaseTimer();

    public enum EState
    {
        Normal,
        Breaked,
        Rebuilding
    }
    public ShieldProperty()
    {
        this.CurrState = EState.Normal;
        // The break timer's limit callback is what moves a broken shield into Rebuilding.
        _breakTimer.AddReachedTimeLimitListoner(this.StartRebuilding);
    }

    /// <summary>
    /// 破盾持续时间
    /// </summary>
    public float BreakDuration
    {
        get { return _breakTimer.TimeLimit; }
        set { _breakTimer.TimeLimit = value; }
    }

    /// <summary>
    /// 护盾恢复延迟
    /// </summary>
    public float RecoverDelay
    {
        get { return _recoverTimer.TimeLimit; }
        set { _recoverTimer.TimeLimit = value; }
    }

    /// <summary>
    /// 当前护盾值
    /// </summary>
    public float CurrShieldValue
    {
        get { return _currShieldValue; }
        set
        {
            // A write that equals the current value after clamping changes nothing and fires no
            // transition.
            float realV = Mathf.Clamp(value, 0, this.Capacity);

            if (_currShieldValue != realV)
            {
                _currShieldValue = realV;
				//---> 新增的 实时跟随数值计算处理 
                if(_currShieldValue > this.FollowerValue)
                    this.FollowerValue =  _currShieldValue;
                else if(_currShieldValue == this.FollowerValue)
                {
                    //恢复护盾时重置时间，暂停跟随
                    _followerTimer.ResetTimer();
                }
                
                // Reaching zero breaks the shield only from Normal, so a zero value during
                // Rebuilding cannot break it again.
                if (_currShieldValue == 0 && CurrState == EState.Normal)
                {
                    this.BecomingZero();
                }
                else if (_currShieldValue >= this.Capacity && CurrState == EState.Rebuilding)
                {
                    this.FinishRebuilding();
                }
            }
        }
    }

    /// <summary>
    /// 所处状态中
    /// </summary>
    public EState CurrState { get; private set; }
    public bool IsValid { get { return this.CurrState == EState.Normal; } }

    /// <summary>
    /// 护盾剩余量的 %
    /// </summary>
    public float ShieldPercent
    {
        get { return this.CurrShieldValue / this.Capacity; }
        set
        {
            //参数检查
            float realV = Mathf.Clamp01(value);

            // The fraction is clamped to [0, 1] before scaling, so 0.25 on a capacity of 160 sets
            // 40.
            float data = this.Capacity * realV;
            this.CurrShieldValue = data;
        }
    }

    public float FollowerValue
    {
        get { return _followerValue; }
        set
        {
            // The trailing value is kept between the current shield and the capacity, so it never
            // falls below the real value.
            float realV = Mathf.Clamp(value, this.CurrShieldValue, this.Capacity);
            if(_followerValue != value)
            {
                _followerValue = realV;
            }
        }
    }

    /// <summary>
    /// Init shield range info
    /// </summary>
    /// <param name="capacity">护盾容量</param>
    /// <param name="recoverRate">due to char HpRecover property call Update(), when &lt;=0 means no recover</param>
    public void Init(int capacity, float breakDuration, float rebuildSpeed, float recoverDelay, float recoverRate)
    {
        this.Capacity = capacity;
        // Follow speed scales with capacity, so draining the whole trailing bar takes the same
        // time for any shield size.
        this.FollowSpeed = this.Capacity * XUtil.GetGGC().Shield_HUDLineFollowSpeed;
        this.BreakDuration = breakDuration;
        this.RebuildSpeed = rebuildSpeed;
        this.RecoverDelay = recoverDelay;
        this.RecoverRate = recoverRate;
        Reset();
    }

    public void Reset()
    {
        // ShieldPercent clamps its input to [0, 1], so passing the capacity fills the shield
        // whenever capacity is at least 1.
        this.ShieldPercent = this.Capacity;
    }

    public void Update(float deltaTime)
    {
        // 标准状态
        if (this.CurrState == EState.Normal)
        {
            // Recovery waits until the recover timer runs out. With RecoverRate 5 and a 0.02
            // second frame, it then adds 0.1 per frame.
            _recoverTimer.Update(deltaTime);
            if (_recoverTimer.IsOutOfTime)
            {
                this.CurrShieldValue += this.RecoverRate * deltaTime;
            }
        }
        // 打断
        else if (this.CurrState == EState.Breaked)
         {
             _breakTimer.Update(deltaTime);
         }
         //重建
         else if (this.CurrState == EState.Rebuilding)
         {
             // Rebuilding ignores the recover delay. At 50 per second, a 160 shield refills from
             // zero in 3.2 seconds.
             this.CurrShieldValue += this.RebuildSpeed * deltaTime;
         }

        if (this.FollowerValue > this.CurrShieldValue)
        {
            _followerTimer.Update(deltaTime);
            if (_followerTimer.IsOutOfTime)
            {
                // The trailing value drains only after its own timer runs out, and its setter
                // stops it at the current shield.
                this.FollowerValue -= this.FollowSpeed * deltaTime;
            }
        }
		
		//---> 新增的 UI数据更新
		  if (_onValueChange != null)
              _onValueChange((int)Mathf.RoundToInt(this.CurrShieldValue), 
                             (int)Mathf.RoundToInt(this.FollowerValue));
    }

    /// <summary>
    /// Decrease shield by damage
    /// </summary>
    /// <param name="amount"></param>
    public void Consume(float amount)
    {
        // Consume does nothing while Breaked or Rebuilding. Each hit in Normal restarts the
        // recover delay.
        if (this.CurrState == EState.Normal)
        {
            CurrShieldValue -= amount;
            _recoverTimer.ResetTimer();
        }
    }

    public void AddBreakListoner(System.Action act)
    {
        _onBreaking -= act;
        _onBreaking += act;
    }

    public void RemoveBecomingZeroListoner(System.Action act)
    {
        _onBreaking -= act;
    }

    public void AddStartRebuildingListoner(System.Action act)
    {
        _onStartRebuilding -= act;
        _onStartRebuilding += act;
    }

    public void RemoveStartRebuildingListoner(System.Action act)
    {
        _onStartRebuilding -= act;
    }

    public void AddFinishRebuildingListoner(System.Action act)
    {
        _onFinishRebuilding -= act;
        _onFinishRebuilding += act;
    }

    public void RemoveFinishRebuildingListoner(System.Action act)
    {
        _onFinishRebuilding -= act;
    }
    
    public void AddValueChangeListoner(System.Action<int, int> act)
    {
        _onValueChange -= act;
        _onValueChange += act;
    }

    public void RemoveValueChangeListoenr(System.Action<int, int> act)
    {
        _onValueChange -= act;
    }
    
    private void BecomingZero()
    {
        // The state is set before listeners run, so they already see Breaked and IsValid false.
        this.CurrState = EState.Breaked;
        if (_onBreaking != null)
            _onBreaking();
    }

    private void StartRebuilding()
    {
        this.CurrState = EState.Rebuilding;
        // Both timers are reset before listeners are notified, so a later break starts from a
        // fresh break timer.
        _breakTimer.ResetTimer();
        _recoverTimer.ForceReachTimeLimit();
        if (_onStartRebuilding != null)
            _onStartRebuilding();
    }

    private void FinishRebuilding()
    {
        this.CurrState = EState.Normal;
        if (_onFinishRebuilding != null)
            _onFinishRebuilding();
    }
}
