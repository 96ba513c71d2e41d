/*
 * Extends TextMeshPro text with a language table id. The text is looked up by MultipleLanguageId
 * and formatted with optional arguments, and any tag whose name is an EInGameCommand is replaced
 * by the key name for the current input device. Font size can be set per language, and the sprite
 * asset is swapped to match the input device, with the text hidden until the asset arrives. In the
 * editor, Update mirrors the settings into Editor_ fields and redraws the text; in play mode the
 * text changes through SetMultipleLText, Awake and OnEnable.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 其实就是加了个多语言ID支持
/// </summary>
[ExecuteInEditMode]
public class XTextMeshUGUI : TextMeshProUGUI
{
    public bool SupportCommandSprite;
    public bool EditorSupportCommandSprite;

    public int MultipleLanguageId;
    public int EditorLanguageId;

    public ETxtSpriteAsset TxtSpriteAssetType = ETxtSpriteAsset.Normal;
    public ETxtSpriteAsset Editor_TxtSpriteAssetType = ETxtSpriteAsset.Normal;

    /// <summary>
    /// Per-language font sizes. A value of 0 leaves fontSize untouched for that language.
    /// </summary>
    public float FontSizeCN;
    public float FontSizeEN;

    public float Editor_FontSizeCN;
    public float Editor_FontSizeEN;

    /// <summary>
    /// Format arguments kept between calls, so a later id change or language change reuses them;
    /// SetMultipleLTextParams with null leaves them as they are.
    /// </summary>
    private string[] m_ContentParamS;

    // 第一次初始化是否初始化整个数据
    private bool m_bInitData;

    /// <summary>
    /// Whether the id prefix is currently shown; it is compared with StaticFlag.Flag_Mlid_Show so
    /// the prefix is added or removed only when the flag changes.
    /// </summary>
    public bool _mlidShow;

    public string Description = string.Empty;

    // 当前语言
    private string _currentML = string.Empty;

    // 需要Sprite特定语言Icon
    private StringBuilder _descriptionText = new StringBuilder();

    #region Editor

    void OnAwakeEditor()
    {
        Editor_FontSizeEN = Editor_FontSizeCN = fontSize;
    }

    void Update()
    {
        // Runs only in the editor outside play mode, reloading the content of MultipleLanguageId
        // every frame so edits to the id show at once.
        if (!Application.isPlaying)
        {
            Description = StaticPlatform.GetLanguageContent(MultipleLanguageId);
            EditorLanguageId = MultipleLanguageId;
            EditorSupportCommandSprite = SupportCommandSprite;

            if (MultipleLanguageId > 0)
            {
                text = Description;
            }
            // The Editor_ copies only take non-default values: a Normal sprite type and zero font
            // sizes are not copied over.
            if (TxtSpriteAssetType != ETxtSpriteAsset.Normal)
            {
                Editor_TxtSpriteAssetType = TxtSpriteAssetType;
            }

            if (FontSizeCN > 0)
            {
                Editor_FontSizeCN = FontSizeCN;
            }

            if (FontSizeEN > 0)
            {
                Editor_FontSizeEN = FontSizeEN;
            }

            RefreshFontSize();
            ShowMlID();
        }
    }

    // 显示MLID
    private void ShowMlID()
    {
        if (StaticFlag.Flag_Mlid_Show != _mlidShow)
        {
            _mlidShow = StaticFlag.Flag_Mlid_Show;

            if (_mlidShow == true)
            {
                // For id 12 and the text Hello, the prefix gives 12_Hello; turning the flag off
                // removes every 12_ in the text.
                text = MultipleLanguageId + "_" + text;
            }
            else
            {
                text = text.Replace(MultipleLanguageId + "_", string.Empty);
            }
        }

    }

    #endregion

    protected override void Awake()
    {
        base.Awake();
        UpdateDevide();
        InitializeMultipleLanguage();
    }

    /// <summary>
    /// 由于贴图自适应的异步特性,还是需要一个方法暴露出来
    /// 在切换到某些界面后立刻刷新一下,固定图标资源大小保证贴图效果
    /// </summary>
    public void ForceUpdateDevide()
    {
        UpdateDevide();
    }

    /// <summary>
    /// 根据输入设备切换ICON图标
    /// </summary>
    void UpdateDevide()
    {
        if (Application.isPlaying)
        {
            // The text is made invisible while the sprite asset is ordered; SetSpriteAsset, passed
            // as the callback, sets alpha back to 1 once PreloadAssetMono delivers it.
            base.alpha = 0;

            var inputDevice = Singleton<UserInputManager>.Instance.currentInput;

            // DualShock4 uses the PS4 assets, and every other device, keyboard included, uses the
            // XBOX ones; within each, the PlayerCtrl sprite type picks the PlayerCtrl set and any
            // other type the Command set.
            switch (inputDevice)
            {
                case EInputDevice.DualShock4:
                    {
                        if (TxtSpriteAssetType == ETxtSpriteAsset.PlayerCtrl)
                        {
                            MonoBehaviourSingleton<PreloadAssetMono>.Instance.OrderTMPSA(PreloadAssetMono.ETMPSAType.PS4PlayerCtrl, SetSpriteAsset);
                        }
                        else
                        {
                            MonoBehaviourSingleton<PreloadAssetMono>.Instance.OrderTMPSA(PreloadAssetMono.ETMPSAType.PS4Command, SetSpriteAsset);
                        }
                    }
                    break;
                default:
                    {
                        if (TxtSpriteAssetType == ETxtSpriteAsset.PlayerCtrl)
                        {
                            MonoBehaviourSingleton<PreloadAssetMono>.Instance.OrderTMPSA(PreloadAssetMono.ETMPSAType.XBOXPlayerCtrl, SetSpriteAsset);
                        }
                        else
                        {
                            MonoBehaviourSingleton<PreloadAssetMono>.Instance.OrderTMPSA(PreloadAssetMono.ETMPSAType.XBOXCommand, SetSpriteAsset);
                        }
                    }
                    break;
            }
        }
    }

    public void SetSpriteAsset(TMP_SpriteAsset asset)
    {
        // Assigning only on change avoids re-setting an asset that is already in place, while
        // alpha is restored either way.
        if (base.spriteAsset != asset)
        {
            base.spriteAsset = asset;
        }
        base.alpha = 1;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateDevide();

        if (Singleton<UIManager>.Instance.UIMultipleLanguage)
        {
            // The stored language is refreshed when none is stored yet or when the current
            // language string does not contain it; the test is substring containment, not
            // equality.
            if (string.IsNullOrEmpty(_currentML) || !Singleton<UIManager>.Instance.UIMultipleLanguage.CurrentLanguage.Contains(_currentML))
            {
                _currentML = Singleton<UIManager>.Instance.UIMultipleLanguage.CurrentLanguage;

                OnChangeLanguage();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 设置text为空 在对象池前调用
    /// </summary>
    public void EmptyLText()
    {
        SetText(string.Empty);
        base.text = string.Empty;
        // An id of -1 makes UpdateMultipleLanguageTxt return early, so a later language change or
        // OnEnable does not overwrite the cleared text.
        MultipleLanguageId = -1;
    }

    public void SetNumber(double number)
    {
        var aerStr = number.ToString();
        SetText(aerStr);
        // As in EmptyLText, the id is dropped so the number stays when the language changes.
        MultipleLanguageId = -1;
    }

    public void SetFontSize(float newFontSize)
    {
        // Writing both per-language sizes keeps RefreshFontSize from replacing this size on the
        // next language refresh.
        fontSize = FontSizeEN = FontSizeCN = newFontSize;
    }

    /// <summary>
    /// 如果输出结果不想要语言的话  需要用-号输入 除-以外的id都将被识别为语言表id
    /// </summary>
    public void SetMultipleLText(int languageId)
    {
        MultipleLanguageId = languageId;
        UpdateMultipleLanguageTxt();
    }

    public void SetMultipleLText(int languageId, string[] args)
    {
        // A non-positive id keeps the previous id, so only the arguments change.
        if (MultipleLanguageId != languageId && languageId > 0)
        {
            MultipleLanguageId = languageId;
        }

        SetMultipleLTextParams(args);
    }

    public void SetMultipleLTextParams(string[] args)
    {
        if (args != null)
        {
            // Copies arguments up to and including the first null one; the rest are
            // dropped. For {"a",null,"c"} the result is {"a",null}.
            int validCount = 0;

            for (int i = 0; i < args.Length; i++)
            {
                validCount++;
                if (args[i] == null)
                {
                    break;
                }
            }

            m_ContentParamS = new string[validCount];
            for (int i = 0; i < validCount; i++)
            {
                m_ContentParamS[i] = args[i];
            }
        }

        UpdateMultipleLanguageTxt();
    }

    void OnChangeLanguage()
    {
        UpdateMultipleLanguageTxt();
    }

    void InitializeMultipleLanguage()
    {
        if (!m_bInitData)
        {
            UpdateMultipleLanguageTxt();
        }
    }

    [ContextMenu("CheckContent")]
    public void RefreshView()
    {
        OnChangeLanguage();
    }

    #region 多语言

    void RefreshFontSize()
    {
        // For FontSizeCN 24 and FontSizeEN 0, a CN platform gets 24 and any other platform keeps
        // its current fontSize; with both at 0 nothing changes.
        if (FontSizeCN > 0 || FontSizeEN > 0)
        {
            // 多语言 如果不是Auto 就会在语言切换的时候 重新改变字号大小
            if (StaticPlatform.IsCN)
            {
                fontSize = FontSizeCN > 0 ? FontSizeCN : fontSize;
            }
            else
            {
                fontSize = FontSizeEN > 0 ? FontSizeEN : fontSize;
            }
        }
    }

    /// <summary>
    /// 你需要知道全语言切换的小本质
    /// 某个地方把语言设置了,然后遍历场景的带有某个组件的物体,对他们进行View刷新,XTextMeshUGUI也算一个
    /// 真正刷新的效果是set到m_Text里面,然后SetAllDirty,再调用Update.
    /// </summary>
    void UpdateMultipleLanguageTxt()
    {
        RefreshFontSize();

        // Ids of 0 or below leave the text as set elsewhere; the font size has still been
        // refreshed.
        if (MultipleLanguageId <= 0)
        {
            return;
        }

        // A non-empty argument array sends the content through string.Format, which throws when a
        // placeholder has no argument; the error is logged with the id and content, then rethrown.
        bool hasStringArg = m_ContentParamS != null && m_ContentParamS.Length > 0;
        string describText = string.Empty;
        string outStr = string.Empty;

        if (hasStringArg)
        {
            try
            {
                // The flag is set before formatting, so it stays true even when formatting throws.
                m_bInitData = true;
                describText = string.Format(StaticPlatform.GetLanguageContent(MultipleLanguageId), m_ContentParamS);
                CheckSupportCmdSprite(ref describText, out outStr);

                SetText(outStr);
            }
            catch (Exception)
            {
                Debug.LogError("XText have a Error~=>" + "MultipleLanguageId=" + MultipleLanguageId + "    Content=" + StaticPlatform.GetLanguageContent(MultipleLanguageId) + " m_stringArgS length =" + m_ContentParamS.Length + "m_stringArgS=" + m_ContentParamS.ToString());
                throw;
            }
        }
        else
        {
            m_bInitData = true;
            describText = StaticPlatform.GetLanguageContent(MultipleLanguageId);
            CheckSupportCmdSprite(ref describText, out outStr);

            SetText(outStr);
        }
    }

    // 处理指令Sprite LUA dont care
    private void CheckSupportCmdSprite(ref string inputStr, out string outStr)
    {
        // 文本内没有尖括号就直接赋原文本
        if (!inputStr.Contains("<"))
        {
            outStr = inputStr;
            return;
        }

        if (inputStr.Length > 0)
        {
            // The capturing group makes Regex.Split keep the tags, so "Press <UI_Left> now" splits
            // into "Press ", "<UI_Left>" and " now"; empty pieces between adjacent tags are
            // skipped below.
            string[] descriptionWords = Regex.Split(inputStr, "(<.*?>)");

            _descriptionText.Length = 0;   //这就是重置 Length属性
            string lastWord = string.Empty;

            foreach (string word in descriptionWords)
            {
                if (word.Length > 0)
                {
                    if (word[0] == '<')
                    {
                        string wordValue = word.Substring(1, word.Length - 2);
                        // Only tags whose inner text is an EInGameCommand name are replaced; other
                        // tags, such as TextMeshPro rich text tags, fall through and are appended
                        // unchanged.
                        if (Enum.IsDefined(typeof(EInGameCommand), wordValue))
                        {
                            EInGameCommand cmdType = (EInGameCommand)Enum.Parse(typeof(EInGameCommand), wordValue);
                            string keyDescription = string.Empty;
                            // DualShock4 and XBOX both take the name from GetXBoxNameWithCommand;
                            // None leaves it empty.
                            switch (Singleton<UserInputManager>.Instance.currentInput)
                            {
                                case EInputDevice.Keyboard:
                                    keyDescription = Singleton<UserInputManager>.Instance.GetKeyboardNameWithCommand(cmdType);
                                    break;
                                case EInputDevice.DualShock4:
                                case EInputDevice.XBOX:
                                    keyDescription = Singleton<UserInputManager>.Instance.GetXBoxNameWithCommand(cmdType);
                                    break;
                                case EInputDevice.None:
                                    break;
                            }

                            // Skips a key name already contained in the key name placed just before
                            // it, so "<Action><Action>" bound to one key shows it once; plain text in
                            // between resets this. An empty keyDescription is always contained, so
                            // nothing is appended.
                            if ( !lastWord.Contains(keyDescription) )   // 当明文里有 “ <Action>/<Action>” 类似的多个相同键位时会被识别为不同的键
                            {
                                lastWord = keyDescription;
                                _descriptionText.Append(keyDescription);
                            }

                            continue;
                        }
                    }

                    // Plain text, or a tag that is not a command, clears lastWord so a later
                    // repeated key name is shown again.
                    lastWord = string.Empty;
                    _descriptionText.Append(word);
                }
            }

            outStr = _descriptionText.ToString();
        }
        else
        {
            outStr = string.Empty;
        }
    }
    #endregion
}
