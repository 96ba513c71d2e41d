/*
 * Drives a combo tracker that listens to the player agent's animation frame events and lights up
 * each combo step in order. An event name is matched by substring against the Anim_* strings,
 * mapped to an EComboState and passed to SetCurrentProcess. That method accepts only the next step
 * or a reset, then redraws effects, gray overlays, labels, the selector marker and the progress
 * bar. Update watches real time since the last attack event and resets after ResetDelay seconds.
 * OnShow subscribes to the agent's event and OnHide unsubscribes and clears; the second class does
 * the same with three steps instead of four.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TeachingComboHUD : HUDBase
{
    /// <summary>
    /// Substrings searched for in animation event names, tested in the order N1, N2, N3, Slaughter,
    /// Error, so the first one contained in a name decides the step.
    /// </summary>
    public string Anim_AttackN1;
    public string Anim_AttackN2;
    public string Anim_AttackN3;
    public string Anim_Slaughter;
    public string Anim_Error;

    [Header("音效")]
    public string Audio_Reset;
    public string Audio_Attack;

    [Header("进度条")]
    public float ProcessWidth;
    public RectTransform RTransformProcess;
    public RectTransform RTransformSelect;
    
    [Header("组件")]
    public GameObject ObjFxAtk1;
    public GameObject ObjFxAtk2;
    public GameObject ObjFxAtk3;
    public GameObject ObjFxSlaughter;
    public Image ImgAtkGray1;
    public Image ImgAtkGray2;
    public Image ImgAtkGray3;
    public Image ImgSlaughterGray;
    public GameObject ObjAtk1;
    public GameObject ObjAtk2;
    public GameObject ObjAtk3;
    public GameObject ObjSlaughter;
    public XTextMeshUGUI TxtAtk1;
    public XTextMeshUGUI TxtAtk2;
    public XTextMeshUGUI TxtAtk3;
    public XTextMeshUGUI TxtSlaughter;
    /// <summary>
    /// Last device received through ChangeInput; labels are refreshed only when a new event carries
    /// a different device.
    /// </summary>
    public EInputDevice CurrentInput;

    [Header("参数")]
    public float ResetDelay = 2f;

    /// <summary>
    /// Order matters: SetCurrentProcess advances only to the value one above the current state, and
    /// uses &lt; and &gt;= to decide which steps count as reached.
    /// </summary>
    public enum EComboState
    {
        None,
        Atk1,
        Atk2,
        Atk3,
        Slaughter
    }

    private EComboState _currentComboState;
    /// <summary>
    /// Time.realtimeSinceStartup of the last attack event; 0 means no timeout is pending, so Update
    /// skips the check.
    /// </summary>
    private float _lastCtrlTime;

    public string TestState;
    [ContextMenu("ceshi")]
    public void Teest()
    {
        OnProtagAgentAnimEvent(TestState);
    }

    private void Awake()
    {
        // Registered in Awake, so device changes are received even while the HUD is hidden.
        EventManager.AddListener(EEventComamnd.ChangeInput, ChangeInput);
        Clear();
    }

    private void ChangeInput(object obj)
    {
        // The payload is cast directly, so it must be a boxed EInputDevice.
        EInputDevice deviceEvent = (EInputDevice)obj;
        if (CurrentInput != deviceEvent)
        {
            CurrentInput = deviceEvent;
            TxtAtk1.ForceUpdateDevide();
            TxtAtk2.ForceUpdateDevide();
            TxtAtk3.ForceUpdateDevide();
            TxtSlaughter.ForceUpdateDevide();

            TxtAtk1.SetMultipleLText(1088);
            TxtAtk2.SetMultipleLText(1089);
            TxtAtk3.SetMultipleLText(1090);
            TxtSlaughter.SetMultipleLText(1091);
        }
    }

    private void Update()
    {
        // Uses unscaled real time, so the timeout keeps running when Time.timeScale changes. With
        // ResetDelay 2, an attack at 10.0 s triggers a reset on the first frame after 12.0 s.
        // Zeroing the stamp stops the reset from repeating every frame.
        if (_lastCtrlTime > 0 && Time.realtimeSinceStartup - _lastCtrlTime > ResetDelay)
        {
            OnProtagAgentAnimEvent(Anim_Error);
            _lastCtrlTime = 0;
        }
    }

    protected override void OnShow()
    {
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
        {
            // Removing before adding keeps a single subscription when OnShow runs more than once,
            // so each event is handled once.
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.OnAnimFrameEvent -= OnProtagAgentAnimEvent;
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.OnAnimFrameEvent += OnProtagAgentAnimEvent;
        }
    }
    /// <summary>
    /// The timestamp and attack sound update on every matched attack event, even when
    /// SetCurrentProcess rejects the step. A repeated or out-of-order attack therefore still
    /// restarts the timeout. Reset events play the reset sound and leave the timestamp alone.
    /// </summary>
    private void OnProtagAgentAnimEvent(string eventName)
    {
        if (eventName.Contains(Anim_AttackN1))
        {
            SetCurrentProcess(EComboState.Atk1);
            _lastCtrlTime = Time.realtimeSinceStartup;
            Singleton<AudioManager>.Instance.PlaySoundClip(Audio_Attack, XUtil.GetUIAudioABName());
        }
        else if (eventName.Contains(Anim_AttackN2))
        {
            SetCurrentProcess(EComboState.Atk2);
            _lastCtrlTime = Time.realtimeSinceStartup;
            Singleton<AudioManager>.Instance.PlaySoundClip(Audio_Attack, XUtil.GetUIAudioABName());
        }
        else if (eventName.Contains(Anim_AttackN3))
        {
            SetCurrentProcess(EComboState.Atk3);
            _lastCtrlTime = Time.realtimeSinceStartup;
            Singleton<AudioManager>.Instance.PlaySoundClip(Audio_Attack, XUtil.GetUIAudioABName());
        }
        else if (eventName.Contains(Anim_Slaughter))
        {
            SetCurrentProcess(EComboState.Slaughter);
            _lastCtrlTime = Time.realtimeSinceStartup;
            Singleton<AudioManager>.Instance.PlaySoundClip(Audio_Attack, XUtil.GetUIAudioABName());
        }
        else if (eventName.Contains(Anim_Error))
        {
            SetCurrentProcess(EComboState.None);
            Singleton<AudioManager>.Instance.PlaySoundClip(Audio_Reset, XUtil.GetUIAudioABName());
        }
    }

    protected override void OnHide()
    {
        // Unsubscribes only while the agent is valid; the HUD is cleared either way.
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.OnAnimFrameEvent -= OnProtagAgentAnimEvent;
        Clear();
    }
    /// <summary>
    /// Called from Awake and OnHide; None is always accepted by SetCurrentProcess, so this always
    /// redraws the empty combo.
    /// </summary>
    private void Clear()
    {
        ObjFxAtk1.SetActive(false);
        ObjFxAtk2.SetActive(false);
        ObjFxAtk3.SetActive(false);
        ObjFxSlaughter.SetActive(false);
        SetCurrentProcess(EComboState.None);
    }
    private void SetCurrentProcess(EComboState state)
    {
        // Only a reset to None or the step exactly one above the current one is accepted; anything
        // else returns without redrawing. From Atk1, Atk2 is taken, but Atk3 or another Atk1 is
        // ignored. After Slaughter, attack steps are ignored until a reset.
        if(state == EComboState.None || state == _currentComboState + 1)
            _currentComboState = state;
        else
            return;
        // Only the effect of the current step is active.
        ObjFxAtk1.SetActive(_currentComboState == EComboState.Atk1);
        ObjFxAtk2.SetActive(_currentComboState == EComboState.Atk2);
        ObjFxAtk3.SetActive(_currentComboState == EComboState.Atk3);
        ObjFxSlaughter.SetActive(_currentComboState == EComboState.Slaughter);
        // An overlay stays on for each step not yet reached. A label is white while its overlay is
        // on and gray once that step is reached.
        ImgAtkGray1.enabled = _currentComboState < EComboState.Atk1;
        ImgAtkGray2.enabled = _currentComboState < EComboState.Atk2;
        ImgAtkGray3.enabled = _currentComboState < EComboState.Atk3;
        ImgSlaughterGray.enabled = _currentComboState < EComboState.Slaughter;
        // Reached-step objects are cumulative, so at Atk2 both ObjAtk1 and ObjAtk2 are active.
        ObjAtk1.SetActive(_currentComboState >= EComboState.Atk1);
        ObjAtk2.SetActive(_currentComboState >= EComboState.Atk2);
        ObjAtk3.SetActive(_currentComboState >= EComboState.Atk3);
        ObjSlaughter.SetActive(_currentComboState >= EComboState.Slaughter);
        TxtAtk1.color = ImgAtkGray1.enabled ? Color.white : Color.gray;
        TxtAtk2.color = ImgAtkGray2.enabled ? Color.white : Color.gray;
        TxtAtk3.color = ImgAtkGray3.enabled ? Color.white : Color.gray;
        TxtSlaughter.color = ImgSlaughterGray.enabled ? Color.white : Color.gray;

        float selectY = 0;
        float size = 0;
        // Checked from the highest state down, so each state takes the first matching branch. The
        // marker moves to an overlay image's y and the bar grows a quarter per step. With
        // ProcessWidth 400: None 0, Atk1 100, Atk2 200, Atk3 300, Slaughter 400.
        if(_currentComboState >= EComboState.Slaughter)
        {
            selectY = ImgSlaughterGray.rectTransform.anchoredPosition.y;
            size = ProcessWidth * 1f;
        }
        else if (_currentComboState >= EComboState.Atk3)
        {
            selectY = ImgSlaughterGray.rectTransform.anchoredPosition.y;
            size = ProcessWidth * 0.75f;
        }
        else if (_currentComboState >= EComboState.Atk2)
        {
            selectY = ImgAtkGray3.rectTransform.anchoredPosition.y;
            size = ProcessWidth * 0.5f;
        }
        else if (_currentComboState >= EComboState.Atk1)
        {
            selectY = ImgAtkGray2.rectTransform.anchoredPosition.y;
            size = ProcessWidth * 0.25f;
        }
        else
        {
            selectY = ImgAtkGray1.rectTransform.anchoredPosition.y;
            size = ProcessWidth * 0f;
        }
        // Only the marker's y and the bar's width change; its x and height are kept.
        RTransformSelect.anchoredPosition = new Vector2(RTransformSelect.anchoredPosition.x, selectY);
        RTransformProcess.sizeDelta = new Vector2(size, RTransformProcess.sizeDelta.y);
    }
}
/// <summary>
/// Three-step version of the same tracker (Atk1, Atk2, Slaughter), with the same acceptance rule,
/// timeout and subscription handling.
/// </summary>
public class TeachingComboHUD_XHX : HUDBase
{
    public string Anim_AttackN1;
    public string Anim_AttackN2;
    public string Anim_Slaughter;
    public string Anim_Error;

    [Header("音效")]
    public string Audio_Reset;
    public string Audio_Attack;

    [Header("进度条")]
    public float ProcessWidth;
    public RectTransform RTransformProcess;
    public RectTransform RTransformSelect;

    [Header("组件")]
    public GameObject ObjFxAtk1;
    public GameObject ObjFxAtk2;
    public GameObject ObjFxSlaughter;
    public Image ImgAtkGray1;
    public Image ImgAtkGray2;
    public Image ImgSlaughterGray;
    public GameObject ObjAtk1;
    public GameObject ObjAtk2;
    public GameObject ObjSlaughter;
    public XTextMeshUGUI TxtAtk1;
    public XTextMeshUGUI TxtAtk2;
    public XTextMeshUGUI TxtSlaughter;
    public EInputDevice CurrentInput;

    [Header("参数")]
    public float ResetDelay = 2f;

    /// <summary>
    /// A separate enum, so Slaughter is 3 here; under the +1 rule, Atk2 to Slaughter is a valid
    /// advance.
    /// </summary>
    public enum EComboState
    {
        None,
        Atk1,
        Atk2,
        Slaughter
    }

    private EComboState _currentComboState;
    private float _lastCtrlTime;

    public string TestState;
    [ContextMenu("ceshi")]
    public void Teest()
    {
        OnProtagAgentAnimEvent(TestState);
    }

    private void Awake()
    {
        EventManager.AddListener(EEventComamnd.ChangeInput, ChangeInput);
        Clear();
    }

    private void ChangeInput(object obj)
    {
        EInputDevice deviceEvent = (EInputDevice)obj;
        if (CurrentInput != deviceEvent)
        {
            CurrentInput = deviceEvent;
            TxtAtk1.ForceUpdateDevide();
            TxtAtk2.ForceUpdateDevide();
            TxtSlaughter.ForceUpdateDevide();

            // The same text ids the four-step HUD gives its first, second and last labels.
            TxtAtk1.SetMultipleLText(1088);
            TxtAtk2.SetMultipleLText(1089);
            TxtSlaughter.SetMultipleLText(1091);
        }
    }

    private void Update()
    {
        if (_lastCtrlTime > 0 && Time.realtimeSinceStartup - _lastCtrlTime > ResetDelay)
        {
            OnProtagAgentAnimEvent(Anim_Error);
            _lastCtrlTime = 0;
        }
    }

    protected override void OnShow()
    {
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
        {
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.OnAnimFrameEvent -= OnProtagAgentAnimEvent;
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.OnAnimFrameEvent += OnProtagAgentAnimEvent;
        }
    }
    /// <summary>
    /// Matching order is N1, N2, Slaughter, Error, with the same timestamp and sound handling as
    /// the four-step handler.
    /// </summary>
    private void OnProtagAgentAnimEvent(string eventName)
    {
        if (eventName.Contains(Anim_AttackN1))
        {
            SetCurrentProcess(EComboState.Atk1);
            _lastCtrlTime = Time.realtimeSinceStartup;
            Singleton<AudioManager>.Instance.PlaySoundClip(Audio_Attack, XUtil.GetUIAudioABName());
        }
        else if (eventName.Contains(Anim_AttackN2))
        {
            SetCurrentProcess(EComboState.Atk2);
            _lastCtrlTime = Time.realtimeSinceStartup;
            Singleton<AudioManager>.Instance.PlaySoundClip(Audio_Attack, XUtil.GetUIAudioABName());
        }
        else if (eventName.Contains(Anim_Slaughter))
        {
            SetCurrentProcess(EComboState.Slaughter);
            _lastCtrlTime = Time.realtimeSinceStartup;
            Singleton<AudioManager>.Instance.PlaySoundClip(Audio_Attack, XUtil.GetUIAudioABName());
        }
        else if (eventName.Contains(Anim_Error))
        {
            SetCurrentProcess(EComboState.None);
            Singleton<AudioManager>.Instance.PlaySoundClip(Audio_Reset, XUtil.GetUIAudioABName());
        }
    }

    protected override void OnHide()
    {
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.OnAnimFrameEvent -= OnProtagAgentAnimEvent;
        Clear();
    }
    private void Clear()
    {
        ObjFxAtk1.SetActive(false);
        ObjFxAtk2.SetActive(false);
        ObjFxSlaughter.SetActive(false);
        SetCurrentProcess(EComboState.None);
    }
    private void SetCurrentProcess(EComboState state)
    {
        // From Atk2, Slaughter (2 + 1 = 3) is accepted; a second Atk1 is not.
        if (state == EComboState.None || state == _currentComboState + 1)
            _currentComboState = state;
        else
            return;
        ObjFxAtk1.SetActive(_currentComboState == EComboState.Atk1);
        ObjFxAtk2.SetActive(_currentComboState == EComboState.Atk2);
        ObjFxSlaughter.SetActive(_currentComboState == EComboState.Slaughter);
        ImgAtkGray1.enabled = _currentComboState < EComboState.Atk1;
        ImgAtkGray2.enabled = _currentComboState < EComboState.Atk2;
        ImgSlaughterGray.enabled = _currentComboState < EComboState.Slaughter;
        ObjAtk1.SetActive(_currentComboState >= EComboState.Atk1);
        ObjAtk2.SetActive(_currentComboState >= EComboState.Atk2);
        ObjSlaughter.SetActive(_currentComboState >= EComboState.Slaughter);
        TxtAtk1.color = ImgAtkGray1.enabled ? Color.white : Color.gray;
        TxtAtk2.color = ImgAtkGray2.enabled ? Color.white : Color.gray;
        TxtSlaughter.color = ImgSlaughterGray.enabled ? Color.white : Color.gray;

        float selectY = 0;
        float size = 0;
        // The bar moves in thirds here: with ProcessWidth 300, None gives 0, Atk1 99.9, Atk2 199.8
        // and Slaughter 300.
        if (_currentComboState >= EComboState.Slaughter)
        {
            selectY = ImgSlaughterGray.rectTransform.anchoredPosition.y;
            size = ProcessWidth * 1f;
        }
        else if (_currentComboState >= EComboState.Atk2)
        {
            selectY = ImgSlaughterGray.rectTransform.anchoredPosition.y;
            size = ProcessWidth * 0.666f;
        }
        else if (_currentComboState >= EComboState.Atk1)
        {
            selectY = ImgAtkGray2.rectTransform.anchoredPosition.y;
            size = ProcessWidth * 0.333f;
        }
        else
        {
            selectY = ImgAtkGray1.rectTransform.anchoredPosition.y;
            size = ProcessWidth * 0f;
        }
        RTransformSelect.anchoredPosition = new Vector2(RTransformSelect.anchoredPosition.x, selectY);
        RTransformProcess.sizeDelta = new Vector2(size, RTransformProcess.sizeDelta.y);
    }
}
