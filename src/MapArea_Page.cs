/*
 * Drives one page node on the area map. InitView finds the node's active, frame, mission-flag,
 * name and mark children once; later calls only toggle them. On enable the node marks whether it
 * is the player's current page, and it shows its name only when some traveled page maps onto it.
 * Select is sent to every node: the matching node turns on its frame and mission flag, and the
 * flag's sprite follows the main-line flag. With ValidCanvas set, the frame and the flag get their
 * own sorting canvases so the selected node draws above its neighbours, and Update pulses the
 * flag's alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MapArea_Page : MonoBehaviour
{
    /// <summary>
    /// Guards InitView so the child lookups run only once, although both OnEnable and Select call
    /// it.
    /// </summary>
    private bool         m_bInitView;
    private bool         m_bMainLine;

    /// <summary>
    /// -1 means the id is not parsed yet. PageID fills it lazily from the GameObject name, so the
    /// node must be named with a plain integer such as "12", or int.Parse throws.
    /// </summary>
    private int          m_PageId = -1;

    private Image        m_imageActive;
    private Image        m_ImageFrame;
    private Image        m_ImageMissionFrag;
    private Image        _faneMark;
    private XTextMeshUGUI    m_PageName;

    /// <summary>
    /// Flash phase, counted in units of the configured loop time. It keeps growing and goes through
    /// XMath.RepeatScalar before it drives the alpha.
    /// </summary>
    private float        m_ImageAlphaTimer;

    public bool Selected;
    public int  FirstPageNameId;

    public RectTransform RTransform { get; private set; }

    /// <summary>
    /// The anchoredPosition is read once in InitView, so later moves of the RectTransform are not
    /// reflected here.
    /// </summary>
    public Vector2 point { get; private set; }

    public bool IsPlayerPoint { get; private set; }

    public int PageID
    {
        get
        {
            if (m_PageId == -1)
            {
                m_PageId = int.Parse(gameObject.name);
            }

            return m_PageId;
        }
    }

    /// <summary>
    /// When true, selection adds override-sorting canvases to the frame and the mission flag. When
    /// false, only the images' enabled states change.
    /// </summary>
    public bool ValidCanvas = false;

    /// <summary>
    /// Turns on the alpha pulse in Update, but only for the selected node while its mission flag is
    /// visible.
    /// </summary>
    public bool ValidFlashMissionMark = false;

    Canvas _frameCanvas = null;
    Canvas _missionCanvas = null;

    private void OnEnable()
    {
        // InitView must run first, because m_PageName and the images used below stay null until it
        // finds them.
        InitView();
        UpdatePlayerPoint();
        // 设置页面名
        if (IsTraveledInMap())
        {
            // A positive FirstPageNameId overrides the name derived from PageID. Zero or a
            // negative value falls back to the XUtil lookup.
            if (FirstPageNameId > 0)
            {
                m_PageName.SetMultipleLText(FirstPageNameId);
            }
            else
            {
                m_PageName.SetMultipleLText(XUtil.GetPageNameLanguageId(PageID));
            }
            m_PageName.SetFontSize(24);
            m_PageName.lineSpacing = -20;
        }
        else
        {
            // Nodes for pages not yet visited get empty text rather than a name.
            m_PageName.EmptyLText();
        }
        // Unlike IsTraveledInMap, a traveled page with no PageData is skipped here instead of
        // being compared by its raw id. So such a page can show the name without lighting the
        // mark.
        if (_faneMark)
        {
            bool hasFan = false;
            var pages = Singleton<SaveDataManager>.Instance.GetTraveledPages();
            if (!(pages is null))
            {
                JsonConfig.PageData pageData = null;
                foreach (var pageId in pages)
                {
                    pageData = ConfigManager.PageDatas.GetData(pageId);
                    if (!(pageData is null))
                    {
                        // hasFan is overwritten on every pass, so the break is what keeps a match:
                        // a later page that doesn't match would reset it to false.
                        hasFan = pageData.GetPageIdInMap == PageID;
                        if (hasFan)
                        {
                            break;
                        }
                    }
                }
            }

            _faneMark.enabled = hasFan;
        }
    }

    /// <summary>
    /// Traveled pages are real page ids and this node's PageID is a map page id, so each traveled
    /// page is converted before comparing.
    /// </summary>
    private bool IsTraveledInMap()
    {
        var pages = Singleton<SaveDataManager>.Instance.GetTraveledPages();
        if (pages != null)
        {
            foreach (var pageId in pages)
            {
                JsonConfig.PageData pageData = ConfigManager.PageDatas.GetData(pageId);
                // Example: traveled page 1203 whose PageData maps to 12 matches the node named
                // "12". Without PageData, 1203 itself is compared with PageID.
                if ((pageData is null ? pageId : pageData.GetPageIdInMap) == PageID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;

            RTransform = GetComponent<RectTransform>();

            m_imageActive = transform.FindComponentAtPath<Image>("Active");
            m_ImageFrame = transform.FindComponentAtPath<Image>("Frame");
            m_ImageMissionFrag = transform.FindComponentAtPath<Image>("MissionFrag");
            m_PageName = transform.FindComponentAtPath<XTextMeshUGUI>("Name");
            _faneMark = transform.FindComponentAtPath<Image>("FaneMark");
            // The chained assignment hides the active, frame and flag images until
            // UpdatePlayerPoint, Select or the mission calls turn them on. All three children must
            // exist for this line to run.
            m_ImageMissionFrag.enabled = m_ImageFrame.enabled = m_imageActive.enabled = false;

            point = GetComponent<RectTransform>().anchoredPosition;
        }
    }

    public void Select(int selecteId, int missionId)
    {
        // Every node gets the call, but only the node whose PageID equals selecteId becomes
        // Selected. For example, Select(12, m) on nodes 11, 12 and 13 selects only node 12.
        Selected = selecteId == PageID;
        InitView();
        UpdateTransfer();
        if (Selected)
        {
            // Nodes that are not selected keep whatever flag state and main-line value earlier
            // calls left them with.
            RefreshMission(missionId);
        }
    }

    void RefreshMission(int missionId)
    {
        MissionConfigure cfg = AbsSingleton<ConfigManager>.Instance.GetMissionConfig(missionId);
        if (cfg != null)
        {
            // If the mission has no config, neither m_bMainLine nor the flag changes.
            m_bMainLine = cfg.IsMainQuest > 0;

            if (m_ImageMissionFrag)
            {
                m_ImageMissionFrag.enabled = true;
                UpdateMissionFrag();
            }
        }
    }

    public void ShowMissionFlag(bool isMainLine)
    {
        // The main-line state is sticky: once it is true, passing false leaves it true. So a page
        // that holds both a main and a branch mission shows the main sprite whatever order the
        // calls come in.
        if (!m_bMainLine)
        {
            m_bMainLine = isMainLine;
        }

        if (m_ImageMissionFrag)
        {
            m_ImageMissionFrag.enabled = true;
            UpdateMissionFrag();
        }
    }

    public void HideMissionFlag()
    {
        if (m_ImageMissionFrag)
        {
            m_ImageMissionFrag.enabled = false;
        }
    }

    public void ActiveTransfer(HashSet<int> pageIds)
    {
    }

    void UpdatePlayerPoint()
    {
        if (m_imageActive)
        {
            // IsPlayerPoint is updated only when the Active image exists; otherwise it keeps its
            // previous value.
            m_imageActive.enabled = IsPlayerPoint = Singleton<StageManager>.Instance.CurrPageCfg.Target.GetPageIdInMap == PageID;
        }
    }

    public void HideCanvas()
    {
        if (_frameCanvas)
        {
            _frameCanvas.overrideSorting = false;
        }
        if (_missionCanvas)
        {
            _missionCanvas.overrideSorting = false;
        }
    }

    /// <summary>
    /// An existing Canvas is returned unchanged. Only a newly added one gets pixel-perfect
    /// rendering, the UI sorting layer and the given order, so a Canvas that is already on the
    /// object keeps its own settings.
    /// </summary>
    Canvas AddCanvas(Transform tf, int sorting)
    {
        Canvas cv = tf.gameObject.GetComponent<Canvas>();
        if (cv == null)
        {
            cv = tf.gameObject.AddComponent<Canvas>();
            cv.pixelPerfect = true;
            cv.overrideSorting = true;
            cv.sortingLayerName = "UI";
            cv.sortingOrder = sorting;
        }
        return cv;
    }

    void UpdateTransfer()
    {
        if (ValidCanvas)
        {
            if (Selected)
            {
                if (_frameCanvas == null)
                {
                    // The frame uses order 10002 and the mission flag uses 10003, so the flag
                    // draws above the frame of the same selected node.
                    _frameCanvas = AddCanvas(m_ImageFrame.transform, 10002);
                }
                if (_frameCanvas)
                {
                    _frameCanvas.overrideSorting = true;
                }
            }
            else
            {
                if (_frameCanvas)
                {
                    _frameCanvas.overrideSorting = false;
                }
            }
        }

        if (m_ImageFrame)
        {
            // The frame's visibility follows Selected even when ValidCanvas is false.
            m_ImageFrame.enabled = Selected;
        }
    }

    void UpdateMissionFrag()
    {
        if (ValidCanvas)
        {
            if (Selected)
            {
                if (_missionCanvas == null)
                {
                    _missionCanvas = AddCanvas(m_ImageMissionFrag.transform, 10003);
                }
                if (_missionCanvas)
                {
                    _missionCanvas.overrideSorting = true;
                }
            }
            else
            {
                if (_missionCanvas)
                {
                    _missionCanvas.overrideSorting = false;
                }
            }
        }

        // The sprite is picked only while the flag is enabled. That is why RefreshMission and
        // ShowMissionFlag enable the flag before they call this method.
        if (m_ImageMissionFrag.enabled)
        {
            if (m_bMainLine)
            {
                m_ImageMissionFrag.OrderSetSprite("MissionMain");
            }
            else
            {
                m_ImageMissionFrag.OrderSetSprite("MissionBranch");
            }
        }
    }

    void Update()
    {
        if (ValidFlashMissionMark && m_ImageMissionFrag.enabled && Selected)
        {
            // Unscaled time keeps the pulse running while game time is paused. With a
            // BloodLossLoopTime of 2, the phase grows by 0.5 per real second.
            m_ImageAlphaTimer += Time.unscaledDeltaTime / Singleton<ManagerRoot>.Instance.GlobalCfg.BloodLossLoopTime;
            m_ImageMissionFrag.ColorAlphaSin(XMath.RepeatScalar(m_ImageAlphaTimer));
        }
    }

}
