/*
 * Builds a single line of key hints on an XTextMeshUGUI from the ShowCommand list. Each entry
 * becomes the current device's key name, followed by localized text when VisibleTxt is set, and
 * every entry ends with a space. All direction commands share one entry, while every other command
 * gets its own. RebuildView runs on enable, on language change, on input device change and on an
 * override id change, and always writes the text first because the bottom images and the progress
 * bar measure that text afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KeyLayoutTextMesh : MonoBehaviour , IMultipleLanguage {
    [System.Serializable]
    public class KeyCommandVo {
        public EInGameCommand Command;
        public string         Description;
        public int            OverrideId = -1;
    }

    /// <summary>
    /// One segment of the built line: its language id, whether it is the merged direction segment,
    /// and the commands whose key names are looked up together.
    /// </summary>
    private class KeyLayoutInfo {
        public int        MLId;
        public bool       isDiraction;
        public List<EInGameCommand> combineCmd = new List<EInGameCommand>();
        public void AddCommand( KeyCommandVo vo ) { combineCmd.Add(vo.Command); }
    }

    /// <summary>
    /// When false, segments show key names only and no localized text.
    /// </summary>
    public        bool VisibleTxt = true;
    [Header( "Bottom" )]
    public        bool VisibleBottom;
    public        Image BottomLeft;
    public        Image BottomRight;
    /// <summary>
    /// Total width shared by BottomRight, the resized text and BottomLeft, which receives whatever
    /// width remains.
    /// </summary>
    public        int BottomWidth = 1000;
    [Header( "ProcessBar" )]
    public        bool VisibleProcessBar;
    /// <summary>
    /// The bar is placed under the segment holding this command; None turns placement off.
    /// </summary>
    public        EInGameCommand BarInputCommand;
    public        GameObject ProcessBar;
    /// <summary>
    /// Here this is only a switch: the bar is placed only when it is above 0.
    /// </summary>
    public        float ProcessDuration;
    /// <summary>
    /// World-space distance the bar is moved down from the first character's bottom-left corner.
    /// </summary>
    public        float ProcessBottomSpace = 1f;
    [Header( "Property" )]
    public        EInputDevice CurrentInput = EInputDevice.Keyboard;
    
    public        List<KeyCommandVo> ShowCommand = new List<KeyCommandVo>();

    private XTextMeshUGUI        m_TeshMeshUGUI;
    private bool                 m_InitView;
    private bool                 m_RegisterML;
    private RectTransform        _rtransformBar;
    private Image                _imgBarValue;
    private StringBuilder        contentBuilder = new StringBuilder();
    /// <summary>
    /// Appended after every segment including the last, so the text always ends with a space.
    /// </summary>
    private string               spaceString = " ";
    /// <summary>
    /// All eight of these commands are merged into one shared segment.
    /// </summary>
    private List<EInGameCommand> m_DiractionCommand = new List<EInGameCommand>() {
        EInGameCommand.UI_Left,
        EInGameCommand.UI_Right,
        EInGameCommand.UI_Up ,
        EInGameCommand.UI_Down,
        EInGameCommand.Game_RightArrow,
        EInGameCommand.Game_LeftArrow,
        EInGameCommand.Game_DownArrow,
        EInGameCommand.Game_UpArrow
    };
    private List<KeyLayoutInfo>  m_KeyLayoutGroup = new List<KeyLayoutInfo>();


    private void Awake() {
        InitView();
    }

    void OnEnable () {
        // Does nothing if already registered; if UIMultipleLanguage is still null, registration is
        // tried again on the next enable.
        RegisterMultipleLanguage();
        RebuildView();
    }

    private void OnDestroy() {
        RemoveMultipleLanguage();
    }

    public void RegisterMultipleLanguage() {
        if ( !m_RegisterML && Singleton<UIManager>.Instance.UIMultipleLanguage != null) {
            m_RegisterML = true;
            // Takes the active device at registration so the first rebuild already shows the right
            // key names.
            CurrentInput = Singleton<UserInputManager>.Instance.currentInput;
            Singleton<UIManager>.Instance.UIMultipleLanguage.AddChangeLanguageAct(OnChangeLanguage);
            EventManager.AddListener( EEventComamnd.ChangeInput, ChangeInput );
        }
    }

    /// <summary>
    /// Removes the language callback and, once registered, the ChangeInput listener.
    /// </summary>
    public void RemoveMultipleLanguage() {
        if ( Singleton<UIManager>.Instance.UIMultipleLanguage ) {
            Singleton<UIManager>.Instance.UIMultipleLanguage.RemoveChangeLanguageAct(OnChangeLanguage);
        }
        if ( m_RegisterML ) {
            EventManager.RemoveListener( EEventComamnd.ChangeInput, ChangeInput );
        }
    }

    public void SetCommandOverrideId( EInGameCommand command ,int newLanguageId) {
        // Only the first entry with this command is changed; an unknown command is ignored, and
        // the view is rebuilt only when the id really differs.
        var find = ShowCommand.Find(vo => vo.Command == command );
        if ( find != null ) {
            if ( find.OverrideId != newLanguageId ) {
                find.OverrideId = newLanguageId;
                RebuildView();
            }
        }
    }


    private void ChangeInput( object obj ) {
        // The ChangeInput event payload is expected to be a boxed EInputDevice.
        var device = (EInputDevice)obj ;

        if ( CurrentInput != device ) {
            CurrentInput = device;
            RebuildView();
        }
    }

    private void OnChangeLanguage() {
        RebuildView();
    }

    private void InitView() {
        if ( !m_InitView ) {
            m_InitView = true;
            m_TeshMeshUGUI = GetComponent<XTextMeshUGUI>();

            // The bar starts hidden until RebuildProcessBar places it.
            InitBar();
           
        }
    }

    void RebuildView() {
        // InitView is called again here because OnEnable can rebuild before anything else has
        // initialised the view.
        InitView();
        RebuildTextMeshContent();
        RebuildBottom();
        RebuildProcessBar();
    }

    void InitBar() {
        if ( ProcessBar ) {
            _rtransformBar = ProcessBar.GetComponent<RectTransform>();
            _imgBarValue = ProcessBar.transform.FindComponentAtPath<Image>("Value");
            HideProcessBar();
        }
    }


    void RebuildProcessBar() {
        // Both a bar command and a positive duration are needed; otherwise the bar is left as it
        // is.
        if ( BarInputCommand != EInGameCommand.None && ProcessDuration > 0f ) {
            string commandStr = string.Empty;
            // Keeps the last segment containing the command; for a direction command that is the
            // shared direction segment.
            m_KeyLayoutGroup.ForEach(info => {
                if ( info.combineCmd.Contains(BarInputCommand)) {
                    commandStr = GetContentCommand( info );
                }
            });

            if ( string.IsNullOrEmpty(commandStr) == false) {
                // The segment starts after as many characters as the text before it holds, so the
                // bar sits under the segment where it stands in the full line.
                int start = m_TeshMeshUGUI.GetTextInfo(m_TeshMeshUGUI.text.Substring(0, m_TeshMeshUGUI.text.IndexOf(commandStr))).characterCount;
                // The full text is measured so its characterInfo indices line up with start.
                var target = m_TeshMeshUGUI.GetTextInfo(m_TeshMeshUGUI.text);
                if (target.characterCount > start) {
                    var firstCharacter = target.characterInfo[start];
                    // bottomLeft is in this transform's local space and is converted to world
                    // space for positioning.
                    var firstCharacterBottomLeft = transform.TransformPoint(firstCharacter.bottomLeft);
                    // The bar width is the preferred width of the segment alone.
                    var itemSize = m_TeshMeshUGUI.GetPreferredValues(commandStr);
                    ShowProcessBar(firstCharacterBottomLeft,itemSize );
                }
            }
        }
    }

    public void UpdateProcessBar(float percent) {
        if ( _imgBarValue) {
            // The caller's percent is used directly as the fill fraction.
            _imgBarValue.fillAmount = percent;
        }
    }

    void ShowProcessBar( Vector3 position , Vector2 size ) {
        
        // With VisibleProcessBar false, the bar stays hidden as InitBar left it.
        if ( VisibleProcessBar ) {
            if ( _rtransformBar ) {
                // The bar height is fixed at 5 and only the width follows the segment.
                _rtransformBar.sizeDelta = new Vector2(size.x, 5f);
                _rtransformBar.position = position + Vector3.down * ProcessBottomSpace;
            }
            if ( _imgBarValue ) {
                _imgBarValue.fillAmount = 0f;
            }
            if ( ProcessBar) {
                ProcessBar.SetActive(true);
            }
        }
    }

    void HideProcessBar() {
        if (ProcessBar && _imgBarValue) {
            _imgBarValue.fillAmount = 0f;
            ProcessBar.SetActive(false);
        }
    }

    private void RebuildBottom() {
        if ( VisibleBottom ) {
            if ( BottomLeft != null ) {
                 BottomLeft.enabled = true;
            }

            if ( BottomRight != null) {
                 BottomRight.enabled = true;
            }

            // The layout coroutine is started only when this object and the text are active, since
            // an inactive GameObject cannot run coroutines.
            if ( gameObject.activeSelf && m_TeshMeshUGUI.isActiveAndEnabled ) {
                StartCoroutine(ResetLayoutBottom());
            }
        }
        else {
            if ( BottomLeft != null ) {
                BottomLeft.enabled = false;
            }

            if ( BottomRight != null ) {
                BottomRight.enabled = false;
            }
        }
    }

    private IEnumerator ResetLayoutBottom() {
        // Waits one frame so preferredWidth reflects the text set during the rebuild.
        yield return null;
        m_TeshMeshUGUI.rectTransform.sizeDelta = new Vector2(m_TeshMeshUGUI.preferredWidth + 10 , m_TeshMeshUGUI.rectTransform.sizeDelta.y);
        // Example: BottomWidth 1000, BottomRight 200 wide, text preferredWidth 300 giving 310 →
        // BottomLeft becomes 490 wide.
        float remainW = BottomWidth - BottomRight.rectTransform.sizeDelta.x - m_TeshMeshUGUI.rectTransform.sizeDelta.x;
        BottomLeft.rectTransform.sizeDelta = new Vector2(remainW , BottomLeft.rectTransform.sizeDelta.y);
    }

    private bool isDiractionCommand( KeyCommandVo vo ) {
        return m_DiractionCommand.Contains(vo.Command);
    }

    private void AddDiractionInfo( KeyCommandVo vo) {
        // The predicate matches the first segment marked as direction, so every direction command
        // joins that single segment.
        KeyLayoutInfo keyLayoutInfo = m_KeyLayoutGroup.Find( item => {
            bool isMatch = true;
            return item.isDiraction == isMatch;
        });

        if ( keyLayoutInfo == null ) {
            keyLayoutInfo = new KeyLayoutInfo();
            m_KeyLayoutGroup.Add(keyLayoutInfo);
            keyLayoutInfo.isDiraction = true;
            // The shared segment's language id comes from the first direction command only; later
            // direction entries only add their commands.
            keyLayoutInfo.MLId        = vo.OverrideId > 0 ? vo.OverrideId : (int)vo.Command;
        } 

        keyLayoutInfo.AddCommand(vo);
    }

    private void AddKeyLayoutInfo(KeyCommandVo vo) {
        KeyLayoutInfo keyLayoutInfo = new KeyLayoutInfo();
        m_KeyLayoutGroup.Add(keyLayoutInfo);
        keyLayoutInfo.isDiraction = false;
        // Example: OverrideId 0 or -1 → MLId is (int)vo.Command; OverrideId 57 → MLId is 57.
        keyLayoutInfo.MLId        = vo.OverrideId > 0 ? vo.OverrideId : (int)vo.Command;
        keyLayoutInfo.AddCommand(vo);
    }

    private string GetSpriteNameOfDefice( List<EInGameCommand> commands) {
        // Xbox and DualShock4 both use the same gamepad name lookup; any other device gives an
        // empty string.
        switch ( CurrentInput ) {
            case EInputDevice.Keyboard:
                return Singleton<UserInputManager>.Instance.GetKeyboardNameWithCommand(commands);
            case EInputDevice.XBOX:
            case EInputDevice.DualShock4:
                return Singleton<UserInputManager>.Instance.GetXBoxNameWithCommand(commands);
        }
        return string.Empty;
    }

    private string GetContentCommand( KeyLayoutInfo keylayoutInfo) {
        if( VisibleTxt) {
            // Key name and localized text are joined with no separator between them.
            return GetSpriteNameOfDefice(keylayoutInfo.combineCmd) + StaticPlatform.GetLanguageContent(keylayoutInfo.MLId);
        }
        else {
            return GetSpriteNameOfDefice(keylayoutInfo.combineCmd);
        }
    }

    private void RebuildTextMeshContent() {
        // Segments are rebuilt from scratch on every call, so earlier groupings never linger.
        m_KeyLayoutGroup.Clear();
        bool isDirec = false;
        for (int i = 0; i < ShowCommand.Count; i++) {
            isDirec  = isDiractionCommand(ShowCommand[i]);
            if ( isDirec) {
               AddDiractionInfo( ShowCommand[i] );
            }
            else {
                AddKeyLayoutInfo(ShowCommand[i]);
            }
        }
        // Resets the reused builder instead of allocating a new one.
        contentBuilder.Length = 0;
        m_KeyLayoutGroup.ForEach( info => {
            contentBuilder.Append(GetContentCommand(info) + spaceString);
        });
        m_TeshMeshUGUI.text = contentBuilder.ToString();
    }
}
