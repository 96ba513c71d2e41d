/*
 * Button with selection visuals, sounds and callbacks. Selecting shows an optional SelectionShow
 * object, plays a select sound, and notifies highlight and select listeners. Deselecting hides
 * that object, unless KeepHighLight is on, in which case the highlighted look is forced back. A
 * pointer entering selects the button. A click plays either an assigned clip or the shared confirm
 * sound and runs a short sine-shaped scale pulse. Every listener method removes a delegate before
 * adding it, so each is held once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/// <summary>
/// 可操作按钮,类似GUI;
/// 一定保持按着状态
/// _keepHightLight
/// 可能是window里的按钮处理操作
/// 需要鼠标高亮指示
/// SelectionShow
/// </summary>
[AddComponentMenu("UI/XButton", 30)]
[RequireComponent(typeof(Image))]
public class XButton : Button
{
    #region Export

    /// <summary>
    /// 选中态效果显示;
    /// </summary>
    public GameObject SelectionShow;
    /// <summary>
    /// 点击音效;
    /// </summary>
    public AudioClip ClickSound;
    //需要点击音效;
    public bool PlaySoundOnSelect = true;
    /// <summary>
    /// When false, clicks make no sound; the scale pulse still runs.
    /// </summary>
    public bool PlaySoundOnClick = true;
    //需要按钮缩放效果;
    [Range(0f, 0.5f)]
    public float ClickScaleDuration = 0.125f;
    /// <summary>
    /// Scale at the peak of the click pulse. It is read once in Start.
    /// </summary>
    [Range(0f, 1f)]
    public float TopScaleOfClick = 0.9f;
    #endregion;

    #region NTableCell

    /// <summary>
    /// 是否保持高亮;
    /// </summary>
    private bool _keepHighLight;
    /// <summary>
    /// 保持高亮函数;
    /// </summary>
    /// <param name="value"></param>
    public bool KeepHighLight
    {
        get
        {
            return _keepHighLight;
        }
        set
        {
            // Only a real change acts. When the button is already Highlighted, just the flag
            // changes and the visuals are left alone.
            if (_keepHighLight != value)
            {
                _keepHighLight = value;
                if (_keepHighLight == true && this.currentSelectionState != SelectionState.Highlighted)
                {
                    if (SelectionShow)
                        SelectionShow.SetActive(true);
                    // Turning on shows SelectionShow and forces the highlighted look instantly.
                    ForceHighlight();
                }
                else if (_keepHighLight == false && this.currentSelectionState != SelectionState.Highlighted)
                {
                    if (SelectionShow)
                        SelectionShow.SetActive(false);
                    // Turning off hides SelectionShow and redraws the current selection state
                    // instantly.
                    RefreshSelectionState();
                }
            }
        }
    }
    #endregion;

    //按钮持续按下状态
    public bool IsHold { get { return IsPressed(); } }

    /// <summary>
    /// Computed in Start from TopScaleOfClick, so later changes to that field don't affect the
    /// pulse.
    /// </summary>
    private Vector3 _clickScale;
    private float _clickCountDown = 0;
    private Action m_OnEnter;
    #region Export

    #region Mono
    protected override void Start()
    {
        onClick.AddListener(OnBeingClicked);
        _clickScale = Vector3.one * TopScaleOfClick;
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        StopCoroutine(ButtonScaleOnClick());
        if (SelectionShow)
            SelectionShow.SetActive(currentSelectionState == SelectionState.Highlighted);
        // Resetting the countdown and scale leaves the button at full size when a pulse was cut
        // off while it was disabled.
        _clickCountDown = 0f;
        transform.localScale = Vector3.one;
    }
    #endregion;
    /// <summary>
    /// 设置默认显示图片;
    /// </summary>
    /// <param name="sp"></param>
    public void SetDefaultImage(Sprite sp)
    {
        this.image.overrideSprite = sp;
    }

    public void SetMaterial(Material mat)
    {
        this.image.material = mat;
    }

    public void AddOnEnterAct(Action act)
    {
        m_OnEnter -= act;
        m_OnEnter += act;
    }

    public void RemoveOnEnterAct(Action act)
    {
        m_OnEnter -= act;
    }
    public void ClearOnEnterAct()
    {
        m_OnEnter = null;
    }

    private Action _onSelect;
    public void AddOnSelectAct(Action act)
    {
        _onSelect -= act;
        _onSelect += act;
    }
    public void RemoveOnSelectAct(Action act)
    {
        _onSelect -= act;
    }
    public void ClearOnSelectAct()
    {
        _onSelect = null;
    }

    private Action _onDeselect;
    public void AddOnDeselectAct(Action act)
    {
        _onDeselect -= act;
        _onDeselect += act;
    }
    public void RemoveOnDeselectAct(Action act)
    {
        _onDeselect -= act;
    }
    public void ClearOnDeselectAct()
    {
        _onDeselect = null;
    }

    private Action<bool> _onHighLight;
    public void AddHighLightListoner(Action<bool> act)
    {
        _onHighLight -= act;
        _onHighLight += act;
    }
    public void RemoveHighLightListoner(Action<bool> act)
    {
        _onHighLight -= act;
    }
    public void ClearHighLightListoner()
    {
        _onHighLight = null;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (eventData != null)
        {
            base.OnPointerEnter(eventData);
            if (eventData.pointerCurrentRaycast.gameObject != null)
            {
                // Select runs only when the raycast hit an object, and m_OnEnter fires only in
                // that case.
                Select();

                if (null != m_OnEnter)
                {
                    m_OnEnter();
                }
            }
        }
    }
    /// <summary>
    /// 选中
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        // The select sound honours PlaySoundOnSelect, which MenuBase turns off while placing its
        // first cursor.
        if (SelectionShow)
            SelectionShow.SetActive(true);
        if (PlaySoundOnSelect)
        {
            //“选择”的声音;
            Singleton<AudioManager>.Instance.PlayUISound(EUISound.Select);
        }
        if (_onHighLight != null)
            _onHighLight(true);
        if (_onSelect != null)
            _onSelect();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);

        // With KeepHighLight off, the button drops its pointer-inside look, hides SelectionShow
        // and reports false to highlight listeners. With it on, the highlighted look is forced
        // back instead. Deselect listeners fire in both cases.
        if (!KeepHighLight)
        {
            this.OnPointerExit(null);
            if (SelectionShow)
                SelectionShow.SetActive(false);
            if (_onHighLight != null)
                _onHighLight(false);
        }
        else
        {
            ForceHighlight();
        }
        if (_onDeselect != null)
            _onDeselect();
    }
    public void ForceHighlight()
    {
        // Passing true applies the transition instantly, without a colour fade.
        this.DoStateTransition(SelectionState.Highlighted, true);
    }
    public void RefreshSelectionState()
    {
        // Reapplies whatever state the button is in now, instantly.
        this.DoStateTransition(currentSelectionState, true);
    }
    #endregion;

    #region Private
    private System.Collections.IEnumerator ButtonScaleOnClick()
    {
        // The sine of pi times progress goes 0, 1, 0, so the scale moves from 1 to _clickScale and
        // back. With a duration of 0.125 and a peak of 0.9, the scale is 0.9 at the midpoint. A
        // quarter of the way in, the sine is about 0.707, giving a scale of about 0.929. A
        // duration of 0 skips the loop, so nothing divides by zero.
        _clickCountDown = ClickScaleDuration;
        while (_clickCountDown > 0)
        {
            //当前帧位置;
            float scalePercent = 1 - _clickCountDown / ClickScaleDuration;
            //阶梯函数[仿正弦函数];
            float process = Mathf.Sin(scalePercent * Mathf.PI);
            this.transform.localScale = Vector3.Lerp(Vector3.one, _clickScale, process);

            // Unscaled time lets the pulse play while the game is paused.
            _clickCountDown -= Time.unscaledDeltaTime;
            yield return null;
        }
        // Ensures the button ends at exactly full size.
        this.transform.localScale = Vector3.one;
    }
    private void OnBeingClicked()
    {
        if (PlaySoundOnClick)
        {
            //范式音效;
            if (ClickSound)
            {
                // An assigned ClickSound takes precedence over the shared confirm sound.
                Singleton<AudioManager>.Instance.PlayAudioClip(ClickSound, false);
            }
            //UI解析出来的通用音效;
            else
            {
                //“点击”的声音;
                Singleton<AudioManager>.Instance.PlayUISound(EUISound.Confirm);
            }
        }

        // A coroutine cannot be started on an inactive or disabled component, so the pulse is
        // skipped then.
        if (isActiveAndEnabled == true)
            StartCoroutine(ButtonScaleOnClick());
    }
    #endregion;
}
