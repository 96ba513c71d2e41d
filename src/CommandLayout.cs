/*
 * Builds a key prompt: a text holding the bound key sprites for the listed commands plus the first
 * command's localized label, a row of background images, and an optional fill bar for hold
 * actions. RebulidLayout runs the text step first, because it counts the key sprites that decide
 * how many backgrounds show. The layout rebuilds on enable, on a device change, on an override
 * change and, in the editor outside play mode, every frame; a language change regenerates only the
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System;
using System.Text;
using System.Linq;

[ExecuteInEditMode]
public class CommandLayout : MonoBehaviour, IMultipleLanguage
{
    /// <summary>
    /// The first command's IsSquareBg result picks which of these two sprites every background
    /// uses.
    /// </summary>
    public Sprite CmdBgCircle;
    public Sprite CmdBgSquare;
    /// <summary>
    /// When above zero, this many single spaces separate adjacent key sprites in the text; zero or
    /// below falls back to spaceString3.
    /// </summary>
    public int CustomTxtSpaceNumber;
    public bool VisibleTxt = true;

    [Header("生成指令")]
    public List<KeyCommandVo> InputCommand = new List<KeyCommandVo>();

    [Header("底图间隔")]
    public bool VisibleBg = true;
    public List<Image> CmdBgList = new List<Image>();
    /// <summary>
    /// Horizontal step between backgrounds; three of them sit at x = 0, 54.5 and 109.
    /// </summary>
    private float CmdBgSpace = 54.5f;
    private float TxtStartCircleX = 15f;
    private float TxtStartSquareX = 14.6f;

    [Header("进度条")]
    public bool VisibleBar;
    public GameObject ProcessBar;
    public float ProcessDuration = 0f;


    [Header("现在状态")]
    public EInputDevice CurrentInput;

    private XTextMeshUGUI _teshMeshUGUI;
    private StringBuilder contentBuilder = new StringBuilder();
    private string spaceString1 = " ";
    private string spaceString3 = "  ";
    /// <summary>
    /// Number of key sprites in the last built text; RefreshBgVisible shows only this many
    /// backgrounds.
    /// </summary>
    private int cmdSpriteCount = 1;
    private string[] splitMark = new string[] { "><" };

    private bool _bInit;
    private bool _bRegisterML;
    private RectTransform _rtransformBar;
    private Image _imgBarValue;

    private void Awake()
    {
        InitUI();
    }

    private void InitUI()
    {
        if (!_bInit)
        {
            _bInit = true;
            _teshMeshUGUI = transform.FindComponentAtPath<XTextMeshUGUI>("Text");
            InitBar();
        }
    }

    /// <summary>
    /// Registration runs first, so on the first enable CurrentInput is read from the input manager
    /// before the text is built.
    /// </summary>
    private void OnEnable()
    {
        RegisterMultipleLanguage();
        RebulidLayout();
    }
    /// <summary>
    /// Removes only the language callback; the ChangeInput listener stays until OnDestroy.
    /// </summary>
    private void OnDisable()
    {
        RemoveMultipleLanguage();
    }
    private void OnDestroy()
    {
        if (_bRegisterML)
        {
            EventManager.RemoveListener(EEventComamnd.ChangeInput, ChangeInput);
        }
    }

    public void RefreshLayout()
    {
        RebulidLayout();
    }

    public void RegisterMultipleLanguage()
    {
        // Registers once per object; the flag stays set, so disabling and enabling again never
        // adds a second ChangeInput listener. OnDestroy removes it.
        if (!_bRegisterML && UIManager.Instance.UIMultipleLanguage)
        {
            _bRegisterML = true;
            CurrentInput = UserInputManager.Instance.currentInput;
            EventManager.AddListener(EEventComamnd.ChangeInput, ChangeInput);
        }
        // Unlike the input listener, the language callback is added on every enable and removed on
        // every disable.
        if (UIManager.Instance.UIMultipleLanguage)
        {
            UIManager.Instance.UIMultipleLanguage.AddChangeLanguageAct(OnChangeLanguage);
        }
    }
    public void RemoveMultipleLanguage()
    {
        if (UIManager.Instance.UIMultipleLanguage)
        {
            UIManager.Instance.UIMultipleLanguage.RemoveChangeLanguageAct(OnChangeLanguage);
        }
    }
    /// <summary>
    /// Rebuilds only when the event's device differs from CurrentInput, so repeated events for the
    /// same device are ignored.
    /// </summary>
    private void ChangeInput(object obj)
    {
        EInputDevice tmpDevice = (EInputDevice)obj;
        if (CurrentInput != tmpDevice)
        {
            CurrentInput = tmpDevice;
            _teshMeshUGUI.ForceUpdateDevide();
            RebulidLayout();
        }
    }
    void OnChangeLanguage()
    {
        GenerateCmdTextMesh();
    }

    /// <summary>
    /// Does nothing in play mode; in the editor it rebuilds every frame so inspector edits show at
    /// once.
    /// </summary>
    private void Update()
    {
        if (!Application.isPlaying && Application.isEditor)
        {
            for (int i = 0; i < InputCommand.Count; i++)
            {
                KeyCommandVo vo = InputCommand[i];
                // A non-zero OverrideId replaces the command's own value; when both are 0,
                // Description is emptied.
                int textContent = (int)(vo.OverrideId == 0 ? vo.Command : (EInGameCommand)vo.OverrideId);
                if (textContent == 0)
                {
                    vo.Description = string.Empty;
                }
            }
            RebulidLayout();
        }
    }

    [ContextMenu("PreView 简体中文")]
    public void PreViewChina()
    {
    }
    [ContextMenu("PreView English")]
    public void PreViewEnglish()
    {
    }

    /// <summary>
    /// Acts on the first entry with this command; no match, or the same id already set, leaves the
    /// layout alone.
    /// </summary>
    public void SetCommandOverrideId(EInGameCommand command, int newLanguageId)
    {
        KeyCommandVo vo = InputCommand.Find(x => x.Command == command);
        if (vo != null && vo.OverrideId != newLanguageId)
        {
            vo.OverrideId = newLanguageId;
            RebulidLayout();
        }

    }

    private void RebulidLayout()
    {
        GenerateCmdTextMesh();
        GenerateBgLayout();
        GenerateBar();
    }

    private void GenerateCmdTextMesh()
    {
        if (InputCommand.Count > 0)
        {
            contentBuilder.Length = 0;
            contentBuilder.Append(GetSpriteNameOfDefice(InputCommand));
            contentBuilder.Append(GetML(InputCommand[0]));

            string countString = string.Empty;
            if (CustomTxtSpaceNumber > 0)
            {
                for (int i = 0; i < CustomTxtSpaceNumber; i++)
                {
                    countString += spaceString1;
                }
            }
            else
            {
                countString = spaceString3;
            }


            string tmpString = contentBuilder.ToString();
            // Splitting on "><" counts sprite tags: "<a><b><c> Jump" gives three pieces, so three
            // backgrounds show, and each "><" gets the gap inserted.
            if (tmpString.Contains(splitMark[0]))
            {
                cmdSpriteCount = tmpString.Split(splitMark, StringSplitOptions.None).Count();

                _teshMeshUGUI.text = tmpString.Replace("><", ">" + countString + "<");
            }
            else
            {
                cmdSpriteCount = 1;
                _teshMeshUGUI.text = tmpString;
            }
        }
        if (InputCommand.Count > 0)
        {
            bool isSquare = IsSquareBg(InputCommand[0]);
            _teshMeshUGUI.rectTransform.anchoredPosition = new Vector2(isSquare ? TxtStartSquareX : TxtStartCircleX, 2.4f);
        }
    }

    /// <summary>
    /// Devices other than keyboard, XBOX and DualShock4 give an empty string, so only the label
    /// remains.
    /// </summary>
    private string GetSpriteNameOfDefice(List<KeyCommandVo> cmdVo)
    {
        List<EInGameCommand> cmdList = new List<EInGameCommand>();
        cmdVo.ForEach(vo => cmdList.Add(vo.Command));
        string content = string.Empty;
        switch (CurrentInput)
        {
            case EInputDevice.Keyboard:
                content = UserInputManager.Instance.GetKeyboardNameWithCommand(cmdList);
                break;
            case EInputDevice.XBOX:
            case EInputDevice.DualShock4:
                content = UserInputManager.Instance.GetXBoxNameWithCommand(cmdList);
                // For non-English builds with a DualShock4 active, A and B sprite names are
                // swapped for confirm or cancel; a list holding both gets only the confirm swap.
                if (!StaticPlatform.IsEN && UserInputManager.Instance.currentInput == EInputDevice.DualShock4)
                {
                    if (cmdList.Contains(EInGameCommand.UI_Confirm))
                    {
                        content = content.Replace("X_A", "X_B");
                    }
                    else if (cmdList.Contains(EInGameCommand.UI_Cancel))
                    {
                        content = content.Replace("X_B", "X_A");
                    }
                }
                break;
        }
        return content;
    }

    /// <summary>
    /// The label comes from OverrideId when positive, otherwise from the command value, after one
    /// space.
    /// </summary>
    private string GetML(KeyCommandVo cmdVo)
    {
        if (VisibleTxt)
        {
            return spaceString1 + StaticPlatform.GetLanguageContent(cmdVo.OverrideId > 0 ? cmdVo.OverrideId : ((int)cmdVo.Command));
        }
        return string.Empty;
    }

    private bool IsSquareBg(KeyCommandVo cmdVo)
    {
        if (CurrentInput == EInputDevice.Keyboard)
        {
            return cmdVo.Command == EInGameCommand.UI_Cancel || cmdVo.Command == EInGameCommand.UI_Escape || cmdVo.Command == EInGameCommand.UI_Confirm || cmdVo.Command == EInGameCommand.Agent_Jump;
        }
        else
        {
            return cmdVo.Command == EInGameCommand.UI_PrevTab || cmdVo.Command == EInGameCommand.UI_NextTab;
        }
    }

    private void GenerateBgLayout()
    {
        if (CmdBgList.Count > 0)
        {
            RefreshBgSprite();
            RefreshBgPos();
            RefreshBgVisible();
        }
    }

    /// <summary>
    /// Image i shows only when VisibleBg is on and i is below the sprite count; a count of 2 with
    /// four images enables indices 0 and 1.
    /// </summary>
    private void RefreshBgVisible()
    {
        for (int i = 0; i < CmdBgList.Count; i++)
        {
            CmdBgList[i].enabled = VisibleBg && cmdSpriteCount > i;
        }
    }

    private void RefreshBgPos()
    {
        float startPos = 0f;
        CmdBgList.ForEach(img =>
        {
            img.rectTransform.anchoredPosition = new Vector2(startPos, 0);
            startPos += CmdBgSpace;
        });
    }

    private void RefreshBgSprite()
    {
        bool isSquare = false;
        if (InputCommand.Count > 0)
        {
            isSquare = IsSquareBg(InputCommand[0]);
        }

        CmdBgList.ForEach(img =>
        {
            img.sprite = isSquare ? CmdBgSquare : CmdBgCircle;
            img.SetNativeSize();
        });
    }

    /// <summary>
    /// Caches the bar and its child "Value" fill image, then hides the bar; show and hide both do
    /// nothing without that image, and both reset the fill to zero.
    /// </summary>
    private void InitBar()
    {
        if (ProcessBar)
        {
            _rtransformBar = ProcessBar.GetComponent<RectTransform>();
            _imgBarValue = ProcessBar.transform.FindComponentAtPath<Image>("Value");
            HideProcessBar();
        }
    }

    private void GenerateBar()
    {
        if (VisibleBar)
        {
            ShowProcessBar();
        }
        else
        {
            HideProcessBar();
        }
    }

    private void ShowProcessBar()
    {
        if (ProcessBar && _imgBarValue)
        {
            _imgBarValue.fillAmount = 0;
            ProcessBar.SetActive(true);
        }
    }

    private void HideProcessBar()
    {
        if (ProcessBar && _imgBarValue)
        {
            _imgBarValue.fillAmount = 0;
            ProcessBar.SetActive(false);
        }
    }

    public void UpdateProcessBar(float percent)
    {
        if (_imgBarValue)
        {
            _imgBarValue.fillAmount = percent;
        }
    }

    /// <summary>
    /// Returns zero when there is no fill image, so a caller waiting for 1 never gets it.
    /// </summary>
    public float GetPercentInProcessBar()
    {
        if (_imgBarValue)
        {
            return _imgBarValue.fillAmount;
        }
        return 0;
    }

    /// <summary>
    /// Serialized InputCommand row: the command, an optional language id overriding the label, and
    /// a description that the editor-mode Update may clear.
    /// </summary>
    [Serializable]
    public class KeyCommandVo
    {
        public EInGameCommand Command;
        public int OverrideId;
        public string Description;
    }
}
