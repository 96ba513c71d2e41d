using System;
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class XText : Text, IMultipleLanguage
{
	#region Export
	/// <summary>
	/// -1 means no text id. Ids of 0 or less are never looked up.
	/// </summary>
	public int MultipleLanguageId = -1;
	public string Description = string.Empty;
	#endregion;
	protected override void Awake()
	{
		base.Awake();
		InitializeMultipleLanguage();
		RegisterMultipleLanguage();
	}
	/// <summary>
	/// base.OnDestroy is called after the language callback is removed.
	/// </summary>
	protected override void OnDestroy()
	{
		RemoveMultipleLanguage();
		base.OnDestroy();
	}
	#region Behaviour
	/// <summary>
	/// 通过判断是否有多语言Id，可以让其他的界面判断需不需要给这个控件刷文字（比如那些先Hide隐藏然后动态刷镜片内容的页面）
	/// </summary>
	/// <returns></returns>
	public bool IsValidMLId()
	{
		return MultipleLanguageId > -1;
	}
	public void ClearMLId()
	{
		MultipleLanguageId = -1;
	}
	/// <summary>
	/// 设置Text为空文本;
	/// </summary>
	public void EmptyLText()
	{
		text = string.Empty;
	}
	/// <summary>
	/// 设置数字
	/// </summary>
	/// <param name="number"></param>
	public void SetNumber(float number)
	{
		text = number.ToString();
	}
	/// <summary>
	/// 设置多语言属性
	/// </summary>
	/// <param name="languageId"></param>
	/// <param name="args"></param>
	public void SetMultipleLText(int languageId, string[] args = null)
	{
		// An id of 0 or less keeps the current id, and the text is refreshed with that id.
		if (MultipleLanguageId != languageId && languageId > 0)
		{
			MultipleLanguageId = languageId;
		}
		SetMultipleLTextParams(args);
	}
    /// <summary>
    /// 刷一下以后能替换的文本，比如说NPC名字就变成刷文本参数就好了
    /// </summary>
    /// <param name="args"></param>
	public void SetMultipleLTextParams(string[] args)
	{
		UpdateMultipleLanguageTxt(args);
	}
	/// <summary>
	/// 向UIManager注册事件委托
	/// </summary>
	public void RegisterMultipleLanguage()
	{
		if (Singleton<UIManager>.Instance.UIMultipleLanguage)
		{
			Singleton<UIManager>.Instance.UIMultipleLanguage.AddChangeLanguageAct(OnChangeLanguage);
		}
	}
	/// <summary>
	/// 移除委托
	/// </summary>
	public void RemoveMultipleLanguage()
	{
		if (Singleton<UIManager>.Instance.UIMultipleLanguage)
		{
			Singleton<UIManager>.Instance.UIMultipleLanguage.RemoveChangeLanguageAct(OnChangeLanguage);
		}
	}
	private void OnChangeLanguage()
	{
		UpdateMultipleLanguageTxt(null);
	}
	#endregion;

	#region Private
	/// <summary>
	/// 初始化;
	/// </summary>
	private bool m_bInitData;
	/// <summary>
	/// 初始化多语言;
	/// </summary>
	private void InitializeMultipleLanguage()
	{
		if (m_bInitData == false)
		{
			UpdateMultipleLanguageTxt(null);
		}
	}
	[ContextMenu("CheckContent")]
	protected void CheckContent()
	{
		OnChangeLanguage();
	}

	/// <summary>
	/// 更新多语言字符串
	/// </summary>
	/// <param name="args"></param>
	private void UpdateMultipleLanguageTxt(string [] args = null)
	{
		if (text == null)
		{
			return;
		}
		if (MultipleLanguageId <= 0)
		{
			return;
		}
		// The arguments are used only up to the first null entry, and that entry is included,
		// e.g. {"a",null,"b"} gives {"a",null}.
		bool active = args != null && args.Length > 0;
		if (active)
		{
			int length = 0;
			for (int i = 0; i < args.Length; i++)
			{
				length++;
				if (args[i] == null)
				{
					break;
				}
			}
            string[] stringArgS = new string[length] ;
			for (int i = 0; i < length; i++)
			{
				stringArgS[i] = args[i];
			}
			//如果要具有实际意义,外部长度必须控制正确;
            try
            {
                m_bInitData = true;
                // string.Format throws if the text has more placeholders than arguments; the error
                // is logged and then thrown again.
                text = string.Format(StaticPlatform.GetLanguageContent(MultipleLanguageId), stringArgS);
            }
            catch (Exception)
            {
                Debug.LogError("XText have a Error~=>"
                + "MultipleLanguageId="+ MultipleLanguageId
                + "    Content="+ StaticPlatform.GetLanguageContent(MultipleLanguageId)
                + " m_stringArgS length =" + args.Length + "m_stringArgS="+ args.ToString());
                throw;
            }
		}
		else
		{
			m_bInitData = true;
			//普通文本
			if (string.IsNullOrEmpty(text = StaticPlatform.GetLanguageContent(MultipleLanguageId)))
			{
				Debug.LogWarning("languageID=>" + MultipleLanguageId + "    is Empty~! XText Name is=>" + gameObject.name);
			}
		}
	}
	#endregion;
}
