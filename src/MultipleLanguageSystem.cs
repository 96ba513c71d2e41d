/*
 * Owns the current language name and the loaded text data, and answers lookups of text ids. On
 * Awake it reads the saved language name, then creates MultipleLanguageData as soon as the global
 * config is available, either immediately or from a listener. SetNewLanguage saves the new choice,
 * switches the data and notifies the registered listeners.
 */
using System;
using UnityEngine;

public class MultipleLanguageSystem : MonoBehaviour
{
    public string CurrentLanguage;

    public MultipleLanguageData LanguageData;


    System.Action m_OnChangeLanguage;

    bool m_bInitData = false;

    public bool isReady
    {
        get
        {
            return LanguageData != null && LanguageData.isLoaded;
        }
    }

    void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        if (!m_bInitData)
        {
            m_bInitData = true;
            CurrentLanguage = Singleton<SaveDataManager>.Instance.GameSettings.ValidMLName;
            if (Singleton<ManagerRoot>.Instance.GlobalCfg)
            {
                OnGlobalConfigReturn();
            }
            else
            {
                // When the global config has not arrived yet, the language data is created later
                // from this listener.
                Singleton<ManagerRoot>.Instance.AddGlobalConfigListoner(OnGlobalConfigReturn);
            }
        }
    }

    void OnGlobalConfigReturn()
    {
        LanguageData = new MultipleLanguageData();
        if (!string.IsNullOrEmpty(CurrentLanguage))
        {
            LanguageData.ChangeLanguage(CurrentLanguage);
        }
    }


    public void AddChangeLanguageAct(System.Action changeCall)
    {
        // Removing first keeps one copy of the handler however many times it is added.
        m_OnChangeLanguage -= changeCall;
        m_OnChangeLanguage += changeCall;
    }

    public void RemoveChangeLanguageAct(System.Action changeCall)
    {
        m_OnChangeLanguage -= changeCall;
    }

    /// <summary>
    /// ContextMenu makes these two methods callable from the component's menu in the Unity editor.
    /// </summary>
    [ContextMenu("change china")]
    public void TestChinaLanguage()
    {
        SetNewLanguage("简体中文");
    }

    [ContextMenu("change English")]
    public void TestEnglishLanguage()
    {
        SetNewLanguage("English");
    }
    public void SetNewLanguage(string newLanguage)
    {
        // Passing the current name does nothing: no save and no notification.
        if (!string.Equals(CurrentLanguage, newLanguage))
        {
            CurrentLanguage = newLanguage;
            Singleton<SaveDataManager>.Instance.GameSettings.ValidMLName = CurrentLanguage;
            Singleton<SaveDataManager>.Instance.SaveGameSettings();
            LanguageData.ChangeLanguage(CurrentLanguage);
            if (m_OnChangeLanguage != null)
            {
                m_OnChangeLanguage();
            }
        }
    }

    public string GetValueOfId(float languageId)
    {
        // Returns an empty string until initialization has run and the language data exists.
        if (!m_bInitData || LanguageData == null)
        {
            return string.Empty;
        }
        // The id is truncated to an int, so 1429.7 looks up 1429.
        LanguageTextData cfg = LanguageData.GetLanguageConfig((int)languageId);
        // The result is also empty while the text data is still loading, when no language is
        // selected, or when the id is missing.
        return cfg != null?cfg.TextContent:string.Empty;
    }
}
