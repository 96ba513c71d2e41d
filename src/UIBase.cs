/*
 * Base for every UI panel. It holds a layer and a menu type; UIType is what subclasses pass to the
 * UI manager when going back. Show and Hide become GameObject activation, with OnShow and OnHide
 * hooks for subclasses. Hide also runs callbacks registered through AddHideAct once, then clears
 * them.
 */
using System;
using UnityEngine;

public abstract class UIBase : MonoBehaviour
{
    public EUILayer UILayer;
    public EMenuType UIType;
    #region Export
    /// <summary>
    /// 是否可见
    /// </summary>
    public virtual bool IsShowing{get { return gameObject.activeSelf && gameObject.activeInHierarchy;}}

    /// <summary>
    /// 禁用返回音效
    /// </summary>
    public bool DisenableBackAudio = false;

    /// <summary>
    /// Plays the shared back sound unless DisenableBackAudio is set.
    /// </summary>
    public void PlayBackAudio()
    {
        if (!DisenableBackAudio)
        {
            Singleton<AudioManager>.Instance.PlayUISound(EUISound.Back);
        }
    }

    /// <summary>
    /// 显示
    /// </summary>
    public virtual void Show()
    {
        // Show acts only on an inactive object, so a second Show does not run OnShow again.
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
            OnShow();
        }
    }
    private Action m_OnHideCall;
    /// <summary>
    /// Removing before adding keeps each delegate at most once, so it fires once per hide.
    /// </summary>
    public void AddHideAct(Action submitCall)
    {
        m_OnHideCall -= submitCall;
        m_OnHideCall += submitCall;
    }
    /// <summary>
    /// 隐藏
    /// </summary>
    public virtual void Hide()
    {
        // The order is deactivate, then OnHide, then the callbacks. The callbacks are cleared
        // afterwards, so each registration fires only on the next hide.
        if (gameObject.activeSelf == true)
        {
            gameObject.SetActive(false);
            OnHide();
            if (null != m_OnHideCall)
            {
                m_OnHideCall();
                m_OnHideCall = null;
            }
        }
    }
    /// <summary>
    /// 显示时处理
    /// </summary>
    protected virtual void OnShow()
    {
    }
    /// <summary>
    /// 隐藏时处理
    /// </summary>
    protected virtual void OnHide()
    {
    }
    #endregion;


    //外界设置参数;
    public virtual void SetParameter(EUIParameterType type, string value)
    {
    }
}
