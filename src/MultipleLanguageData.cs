/*
 * Loads every LanguageTextIdMap asset from the "language" group asynchronously and keys each by
 * its asset name, then selects one as the current language. A language requested before loading
 * finishes is remembered and applied when the load callback runs. GetLanguageConfig looks an id up
 * in the current language and returns null when no language is selected or the id is not found.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultipleLanguageData
{
    Dictionary<string, LanguageTextIdMap> m_LanguageDict = new Dictionary<string, LanguageTextIdMap>();

    LanguageTextIdMap m_CurrentLanguage;

    string m_CacheLanguageName;

    bool m_IsLoaded;
    public bool isLoaded
    {
        get { return m_IsLoaded; }
    }

    public MultipleLanguageData()
    {
        SimpleABManager.Instance.OrderAllAssets("language", allConfigFile =>
        {
            for (var index = 0; index < allConfigFile.Length; index++)
            {
                var abConfig = allConfigFile[index];
                if (abConfig is LanguageTextIdMap)
                {
                    // Dictionary.Add throws if two assets share a name.
                    m_LanguageDict.Add(abConfig.name, (LanguageTextIdMap)abConfig);
                }
            }
            m_IsLoaded = true;
            // ChangeLanguage ignores a null or empty name, so this does nothing when no language
            // was requested before the load finished.
            ChangeLanguage(m_CacheLanguageName);
        });
    }

    public void ChangeLanguage(string languageName)
    {
        if ( string.IsNullOrEmpty(languageName))
        {
            return;
        }
        if (!m_IsLoaded)
        {
            m_CacheLanguageName = languageName;
            return;
        }
 

        // An unknown name sets the current language to null, which makes every later lookup return
        // null.
        m_LanguageDict.TryGetValue(languageName,out m_CurrentLanguage);

    }

    public LanguageTextData GetLanguageConfig(int id)
    {
        Configure cfg = null;
        if (m_CurrentLanguage != null)
        {
            cfg = m_CurrentLanguage.Select(id);
        }
        return cfg == null ? null : (LanguageTextData)cfg;
    }
}
