using UnityEngine;

/// <summary>
/// xx 的 static 开关
/// </summary>
public class StaticPlatform
{
	/// <summary>
	/// 当前语言种类的名字，语言代号(ID)从Data_Text表获取
	/// </summary>
	public static string LanguageName
    {
        get
        {
            // Stays empty outside play mode or when the language component is missing or
            // destroyed.
            string name = string.Empty;
            if (Application.isPlaying && 
				Singleton<UIManager>.Instance.UIMultipleLanguage)
            {
                name = Singleton<UIManager>.Instance.UIMultipleLanguage.CurrentLanguage;
            }
            return name;
        }
    }

	/// <summary>
	/// Gets a value indicating whether this instance is CN.
	/// 最好用字符来匹配
	/// </summary>
	/// <value><c>true</c> if this instance is CN; otherwise, <c>false</c>.</value>
    public static bool IsCN
    {
        get { 
            // No language name counts as Chinese, so outside play mode IsCN is true and IsEN is
            // false.
            if (string.IsNullOrEmpty(LanguageName)) {
                return true;
            } else {
                // Substring match, so both the simplified and the traditional Chinese names count
                // as CN.
                return LanguageName.Contains("简体中文") || LanguageName.Contains("繁體中文");
            }
        }
    }

    public static bool IsEN
    {
        get {
            if (string.IsNullOrEmpty(LanguageName)) {
                return false;
            } else {
                return LanguageName.Contains("English");
            }
        }
    }

    /// <summary>
    /// Gets the language content.
	/// 当前语言种类为的Data_Lang表内容，语言代号(ID)从Data_Text表获取
    /// </summary>
    /// <returns>The language content.</returns>
    /// <param name="languageId">Language identifier.</param>
    public static string GetLanguageContent(float languageId)
    {
        string name = string.Empty;
        if (Application.isPlaying)
        {
            if (!Singleton<UIManager>.Instance.UIMultipleLanguage)
            {
                Debug.Log("MultipleLanguageSystem isn't initialize! XText id=>" + languageId);
                return name;
            }
            name = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(languageId);
        }

		// Turns literal backslash-n sequences from the text table into real line breaks. Null
		// becomes empty.
		return string.IsNullOrEmpty(name) ? string.Empty : name.Replace("\\n", "\n");
    }
}
