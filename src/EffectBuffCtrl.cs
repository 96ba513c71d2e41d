/*
 * Shows buff and debuff icons one at a time above the current player agent's head. SetBuff only
 * queues an id. When none is showing, Update takes the next queued id and picks the buff or debuff
 * backgrounds and the icon from the buff config. Each frame it then advances FadeT along FadeCurve
 * over FadeDuration seconds and moves the widget with the agent. When FadeT reaches 1 the current
 * id is cleared, and the next queued one starts on the following frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EffectBuffCtrl : HUDBase {

    public Sprite BuffBg;
    public Sprite BuffBgRotation;
    public Sprite DeBuffBg;
    public Sprite DeBuffBgRotation;
    public float FadeDuration = 1f;
    private float _currFadeT = 1f;
    public AnimationCurve FadeCurve;
    private Image _imgBg;
    private Image _imgBgRotation;
    private Image _imgIcon;
    private bool _bInit;

    /// <summary>
    /// Setting it clamps to 0..1 and applies FadeCurve's value as the alpha of all three images, so
    /// the curve shapes the fade.
    /// </summary>
    public float FadeT {
        get { return _currFadeT; }
        private set {
            _currFadeT = Mathf.Clamp01(value);
            _alpha = FadeCurve.Evaluate(_currFadeT);
            _imgBg.color = _imgBg.color.SetColorAlpha(_alpha);
            _imgBgRotation.color = _imgBgRotation.color.SetColorAlpha(_alpha);
            _imgIcon.color = _imgIcon.color.SetColorAlpha(_alpha);
        }
    }

    private float _alpha;
    private LinkedList<int> _buffLink = new LinkedList<int>();
    /// <summary>
    /// Zero means no buff is showing.
    /// </summary>
    private int _currentbuffid;

    private void Awake() {
        InitView();
    }

    private void InitView() {
        if (_bInit) {
            return;
        }

        _bInit = true;
        _imgBg = transform.FindComponentAtPath<Image>("bg");
        _imgBgRotation = transform.FindComponentAtPath<Image>("bgRotation");
        _imgIcon = transform.FindComponentAtPath<Image>("Icon");
    }

    public void SetBuff(int buffId) {
        // Calling InitView here lets SetBuff work even if it runs before Awake.
        InitView();
        _buffLink.AddLast(buffId);
    }

    private void Update() {
        if (_currentbuffid == 0) {
            if (_buffLink.Count > 0) {
                FadeT = 0;
                _currentbuffid = _buffLink.First.Value;
                _buffLink.RemoveFirst();
                RefreshNextBuff();
            }
        } else {
            UpdateCurrentBuff();
            UpdateScreenPosition();
        }
    }

    private void UpdateCurrentBuff() {
        // Example: with FadeDuration 1 at 60 frames per second, each buff shows for about 60
        // frames.
        float fadeOffset = Time.deltaTime / FadeDuration;
        FadeT += fadeOffset;
        if (FadeT >= 1) {
            _currentbuffid = 0;
        }
    }

    private void RefreshNextBuff() {
        BuffData buffData = ConfigManager.BuffDatas.GetData(_currentbuffid);
        if (buffData) {
            // Any StateType other than None uses the debuff sprites.
            bool bOther = buffData.StateType != EBuffState.None;
            _imgBgRotation.sprite = bOther ? DeBuffBgRotation : BuffBgRotation;
            _imgBg.sprite = bOther ? DeBuffBg : BuffBg;
            _imgIcon.OrderSetSprite(buffData.IconName);
        }
    }

    private void UpdateScreenPosition() {
        var agent = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
        if (agent) {
            // Places the widget half a world unit above the agent's head, converted to UI space.
            Vector2 pos = agent.HeadPos + Vector2.up * 0.5f;
            transform.localPosition = XUtil.WorldToUIPos(pos);
        }
    }

}
