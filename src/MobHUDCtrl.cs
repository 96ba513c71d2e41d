/*
 * Health display over one mob's head: an HP bar with a follow trail, a recover gauge, and a hint
 * that appears at zero HP. Init(agent) binds the agent, seeds the bar from the agent's HP and
 * subscribes to its HP and recover events. OnRecycle moves the HUD far off screen and
 * unsubscribes, so a pooled instance can be bound to another agent. Visibility works through zero
 * or unit scale rather than activation, and Show keeps the HUD at zero scale until HP first
 * differs from capacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class MobHUDCtrl : UIBase
{
    public Transform  ContentRoot;
    public Image      HpLine;
    public Image      HpFollow;
    public Image      RecoverLine;
    public Transform  DispelHint;

    [Header("颜色设置")]
    public Color      BGColor  =  Color.clear;
    public Color      HpColor0 =  Color.red;
    public Color      HpColor1 =  Color.yellow;
    public Color      HpColor2 =  Color.cyan;
    public Color      HpColor3 =  Color.magenta;
    public Color      HPPlayer0=  Color.green;
    public HUDBar     HpBar;

    private MobAgent  _agent;
    /// <summary>
    /// Set once the current HP differs from capacity. Every Init clears it, so a newly bound mob at
    /// full health stays hidden through Show.
    /// </summary>
    private bool      _hpChanged;

    public bool IsInited { get; private set; }

    /// <summary>
    /// True for a bound agent whose controller target is a boss. LateUpdate then keeps ContentRoot
    /// at zero scale.
    /// </summary>
    private bool IsBoss { get { return _agent != null && _agent.CurrentController.Target.IsBoss; } }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        HpFollow.color = Color.yellow;
    }

    public void Init(float hp, float hpCap)
    {
        // Each Init builds a new HUDBar. The recover refresh that follows reaches the default
        // branch, which reads _agent.SideCode, so an agent must already be bound before this
        // overload runs.
        HpBar = new HUDBar(HpLine, HpFollow, hpCap, hp);
        RefreshRecoverCount(0);
        _hpChanged = false;
        IsInited = true;
    }

    public void Init(MobAgent agent)
    {
        SetAgent(agent);
        _hpChanged = false;
        
        var prop = _agent.MonsterProp;
        // SetAgent runs first, because this Init's colour refresh needs _agent.
        Init(prop.Hp.PropValue, prop.Hp.PropCap);

        // OnRecycle removes these same two delegates, so the agent stops calling a HUD that has
        // gone back to the pool.
        prop.AddPropChangeListoner(HpLineHandler);
        prop.AddRecoverListoner(RefreshRecoverCount);
    }

    // 存在使用对象池的情况
    public void SetAgent(MobAgent agent)
    {
        _agent = agent;
        UpdateScreenPosition();
    }

    public override bool IsShowing
    {
        // "Showing" means a non-zero scale, which matches how Show and Hide use scale instead of
        // SetActive.
        get { return transform != null && !transform.IsZero(); }
    }

    public override void Show()
    {
        if (transform)
        {
            if (_hpChanged)
            {
                transform.ScaleOne();
            }
            else
            {
                transform.ScaleZero();
            }
        }
    }

    public override void Hide()
    {
        if (transform)
        {
            transform.ScaleZero();
        }
    }

    public void OnRecycle()
    {
        if (transform)
        {
            // Placed 10000 units below the origin so that a pooled instance stays out of view
            // while it remains active.
            transform.position = Vector3.down * 10000f;
        }

        if (_agent)
        {
            var prop = _agent.MonsterProp;
            prop.RemovePropChangeListoner(HpLineHandler);
            prop.RemoveRecoverListoner(RefreshRecoverCount);
            _agent = null;
        }
    }

    void LateUpdate()
    {
        if (!IsInited)
        {
            return;
        }
        // An unbound HUD does nothing. A bound one rebuilds its bar, gauge and head position every
        // LateUpdate.
        if (_agent)
        {
            // 没有被阻挡显示的时候,受击显示
            // 设置bosshud不显示
            if (!_agent.HidingHeadHUD && !IsBoss)
            {
                ContentRoot.ScaleOne();
            }
            else
            {
                ContentRoot.ScaleZero();
            }
            HpBar.Update();
            UpdateRecoverLine();
            UpdateScreenPosition();
        }
    }

    // 加载UIMobHPLine 绑定事件
    public void HpLineHandler(ECharPropType hudProp, ECharPropPart propPart, float propValue)
    {
        // Events that arrive while the head HUD is hidden are dropped, so the bar shows the last
        // value it received until the next event comes in.
        if (gameObject == null 
            || (_agent && _agent.HidingHeadHUD))
        {
            return;
        }
        switch (hudProp)
        {
            case ECharPropType.HP:
                switch (propPart)
                {
                    case ECharPropPart.Capacity:
                        HpBar.Capacity = propValue;
                        break;
                    case ECharPropPart.Value:
                        HpBar.CurrentValue = propValue;
                        // The first damage reveals the HUD, but only if UIBattle currently allows
                        // mob HUDs to show.
                        if (HpBar.CurrentValue != HpBar.Capacity)
                        {
                            _hpChanged = true;
                            if (transform != null)
                            {
                                if (!IsShowing
                                    && Singleton<UIBattle>.Instance.ShowingMobHUD)
                                {
                                    transform.ScaleOne();
                                }
                            }
                        }
                        // The bar flickers below the near-death ratio. With NearDeathPercent at
                        // 0.2, for example, 15 of 100 HP flickers and 25 does not.
                        HpBar.Flicker = HpBar.ValuePercent < Singleton<ManagerRoot>.Instance.GlobalCfg.NearDeathPercent;
                        // 血量降为0，掉血提示条出现
                        if (HpBar.CurrentValue <= 0)
                        {
                            DispelHint.ScaleOne();
                        }
                        else
                        {
                            DispelHint.ScaleZero();
                        }
                        break;
                    case ECharPropPart.Follow:
                        HpBar.FollowValue = propValue;
                        break;
                }
                break;
        }
    }

    public void RefreshRecoverCount(int count)
    {
        if (gameObject == null)
        {
            return;
        }
        // A count above 3, such as 4, falls through to the same colour as 0.
        switch (count)
        {
            case 1:
                HpBar.LineColor = HpColor1;
                break;
            case 2:
                HpBar.LineColor = HpColor2;
                break;
            case 3:
                HpBar.LineColor = HpColor3;
                break;
            default:
                if (_agent.SideCode == ESideCode.Player)
                {
                    HpBar.LineColor = HPPlayer0;
                }
                else
                {
                    HpBar.LineColor = HpColor0;
                }
                break;
        }
    }

    void UpdateRecoverLine()
    {
        // The gauge shows RecoverPercent only while the agent is weak; otherwise it is empty.
        if (_agent.IsWeak)
        {
            RecoverLine.fillAmount = _agent.MonsterProp.RecoverPercent;
        }
        else
        {
            RecoverLine.fillAmount = 0;
        }
    }

    void UpdateScreenPosition()
    {
        if (transform)
        {
            // Half a unit above the head position, converted from world space into the HUD's local
            // UI position.
            Vector2 pos = _agent.HeadPos + Vector2.up * 0.5f;
            transform.localPosition = XUtil.WorldToUIPos(pos);
        }
    }
}
