/*
 * Shows a boss's HP and optional shield through two HUDBar objects that Awake builds from child
 * images. SetupAgent binds an agent, subscribes HUDHandler to its property changes and
 * SetShieldValue to its shield changes, and seeds both bars. From then on the HUD is driven by
 * those callbacks, while LateUpdate advances both bars each frame. The shield group stays hidden
 * at alpha 0 unless a positive capacity is set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BOSS Hp HUD Control
/// </summary>
public class BossHUDCtrl : UIBase
{
    public HUDBar HpBar;
    public XTextMeshUGUI BossName;
    public GameObject DispelHint;
    public Vector3 HpMarkRangeX;

    //Shield
    public CanvasGroup ShieldGroup;
    public Image ShieldLine;
    public Image ShieldFollowLine;
    public HUDBar ShieldBar;
    public Vector3 ShieldMarkRangeX;
    public Image ShieldFlash;
    [Header("破盾闪烁")]
    public float FlashInterval;
    public float FlashDuration;
    public Color FlashColor;
    public RectTransform BrokenShieldFx;
    private Image _hpLine;
    private Image _hpFollow;
    private Image _monsterIcon;

    private BaseAgent _agent;
    public float Flick_Percent = 0.25f;
    public float Flick_Speed = 4f * 4f;

    public bool HasAgent { get { return this._agent; } }

    public BaseAgent BossAgent { get { return this._agent; } }

    private void Awake()
    {
        // Awake needs children named HPLine, HPFollow, HpMark and Shield/ShieldMark. If one is
        // missing, Find returns null and the GetComponent call on it throws.
        this._hpLine = transform.Find("HPLine").GetComponent<Image>();
        this._hpFollow = transform.Find("HPFollow").GetComponent<Image>();
        this._monsterIcon = transform.FindComponentAtPath<Image>("Icon");
        var mark = transform.Find("HpMark").GetComponent<Image>();
        this.HpBar = new HUDBar(
            this._hpLine,
            this._hpFollow,
            1f,
            1f,
            mark,
            this.HpMarkRangeX,
            null);

        var shieldMark = transform.Find("Shield/ShieldMark").GetComponent<Image>();
        this.ShieldGroup.alpha = 0f;
        this.ShieldBar = new HUDBar(
            this.ShieldLine,
            this.ShieldFollowLine,
            1f,
            1f,
            shieldMark,
            this.ShieldMarkRangeX,
            this.ShieldFlash);
        // The value is copied here once, so later changes to Flick_Speed do not reach the bar.
        this.ShieldBar.FlickSpeed = this.Flick_Speed;
        this.BrokenShieldFx.gameObject.SetActive(false);
    }

    public void SetupAgent(BaseAgent agent, int bossName)
    {
        // Binding the same agent again returns early, so its listeners are not added twice.
        if (this._agent == agent)
            return;

        this._agent = agent;

        if (this._agent)
        {
            this._agent.Properties.AddPropChangeListoner(this.HUDHandler);

            // The shield listener is registered only for agents that have a shield at the moment
            // they are bound.
            if (this._agent.Properties.HasShield)
            {
                this._agent.Properties.AddShieldValueListoner(this.SetShieldValue);
            }
            this.BossName.SetMultipleLText(bossName);
            if (this._monsterIcon)
            {
                // The icon comes from the monster config for the agent's CharacterId, and this
                // step is skipped when no config is found.
                var monster = (MonsterConfigure)ConfigManager.MonsterConfigs.Select(agent.CharacterId);
                if (monster)
                {
                    this._monsterIcon.OrderSetSprite(monster.IconName, false);
                }
            }

            this.HpBar.Capacity = this._agent.Properties.Hp.PropCap;
            this.HpBar.CurrentValue = this._agent.Properties.Hp.PropValue;
            if (this._agent.Properties.HasShield)
            {
                // The shield starts full, because capacity is passed for both arguments.
                SetupShield(this._agent.Properties.Shield.Capacity, this._agent.Properties.Shield.Capacity);
            }
            else
            {
                // With no shield, a capacity of 0 hides the shield group.
                SetupShield(0, 0);
            }
        }
    }

    public void SetupShield(int capacity, int currValue)
    {
        if (capacity > 0)
        {
            this.ShieldGroup.alpha = 1f;
            this.ShieldBar.Capacity = capacity;
            this.ShieldBar.CurrentValue = currValue;
        }
        else
        {
            this.ShieldGroup.alpha = 0f;
        }
    }

    public void SetShieldValue(int shieldValue, int followValue)
    {
        // dVal is how much the shield dropped since the last value. A drop of at least
        // ShowFxBrokenShield triggers the break effect.
        float dVal = this.ShieldBar.CurrentValue - shieldValue;
        if (dVal >= XUtil.GetRealseCfg().ShowFxBrokenShield)
        {
            // Deactivating before activating makes the effect go through activation again, even if
            // it was still active.
            this.BrokenShieldFx.gameObject.SetActive(false);
            this.BrokenShieldFx.gameObject.SetActive(true);
            var rt = ShieldLine.rectTransform;
            // Offsets the effect from the bar's anchored position by the bar width times the
            // filled ratio minus 0.5.
            this.BrokenShieldFx.anchoredPosition = rt.anchoredPosition + new Vector2(rt.sizeDelta.x * (shieldValue / ShieldBar.Capacity - 0.5f), 0f);
        }

        this.ShieldBar.CurrentValue = shieldValue;
        this.ShieldBar.FollowValue = followValue;
        // The shield flickers while it is below Flick_Percent of its capacity, which is 0.25 by
        // default.
        this.ShieldBar.Flicker = this.ShieldBar.ValuePercent < this.Flick_Percent;
    }

    private void LateUpdate()
    {
        this.HpBar.Update();
        this.ShieldBar.Update();
    }

    private void HUDHandler(ECharPropType hudProp, ECharPropPart propPart, float value)
    {
        switch (hudProp)
        {
            case ECharPropType.None:
                break;
            case ECharPropType.HP:
                switch (propPart)
                {
                    case ECharPropPart.Capacity:
                        this.HpBar.Capacity = value;
                        break;
                    case ECharPropPart.Value:
                        this.HpBar.CurrentValue = value;
                        if (this.DispelHint.activeSelf)
                        {
                            this.DispelHint.SetActive(false);
                        }
                        // Once the boss's HP reaches zero, the shield stops flickering.
                        if (this.HpBar.CurrentValue <= 0)
                        {
                            this.ShieldBar.Flicker = false;
                        }
                        break;
                    case ECharPropPart.Follow:
                        this.HpBar.FollowValue = value;
                        break;
                }
                break;
            case ECharPropType.EP:
                break;
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Hides the break effect so it is not left on screen.
        this.BrokenShieldFx.gameObject.SetActive(false);
    }
}
