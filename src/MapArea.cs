/*
 * Shows the current chapter's map inside a panel. On enable it requests the map object for the
 * protagonist and chapter, recycles a map left from another chapter, and parents the delivered
 * instance under AppendRoot. Once a map is attached, its MapArea_Page children take page
 * selection, mission flags and canvas toggles, and MapMoveUpdate pans it within bounds taken from
 * its half size times scale. Each frame, arrows point toward the player page and the selected page
 * when they lie outside the panel. Page methods do nothing until a map has arrived.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapArea : MonoBehaviour {
    private Transform       m_AppendRoot;
    private GameObject      m_CurrentMap;
    private MapArea_Page[]  m_PageAreaS;
    private MapArea_Page    m_MoveTarget;
    private RectTransform   m_RectTransform;
    private RectTransform   m_MapTransform;
    private RectTransform   m_PlayerArrow;
    private RectTransform   m_MissionArrow;
    /// <summary>
    /// The panel's rectangle centred on its origin, used to test whether a page is visible.
    /// </summary>
    private Rect            m_SelfArea;
    private Vector2         m_VisibleArea;

    private Vector2 m_SlideTargetPoint;
    private float   m_SlideSpeed = 10f;
    private bool    m_InitView ;
    /// <summary>
    /// The last mission set, kept so it can be applied again when a map arrives later.
    /// </summary>
    private HashSet<int> m_MissionIdS;

    private MapMoveUpdate m_MapMove;

    public void ClearMoveTarget() {
        m_MoveTarget = null;
    }

    public MapArea_Page GetMoveTarget() {
        return m_MoveTarget;
    }

    private void Awake() {
        InitView();
    }

    private void InitView() {
        if (m_InitView == false) {
            m_InitView = true;
            m_AppendRoot = transform.Find("AppendRoot");
            m_VisibleArea = GetComponent<RectTransform>().sizeDelta;
            m_RectTransform  = GetComponent<RectTransform>();
            m_MapMove        = GetComponent<MapMoveUpdate>();

            m_PlayerArrow = transform.FindComponentAtPath<RectTransform>("PlayerArrow");
            m_MissionArrow = transform.FindComponentAtPath<RectTransform>("MissionArrow");
            // Example: a panel sized 800x600 gives a rect from (-400,-300) with size 800x600.
            m_SelfArea = new Rect(m_RectTransform.sizeDelta * -0.5f ,m_RectTransform.sizeDelta);

            // Close Arrow Visible
            m_MissionArrow.localScale = m_PlayerArrow.localScale = Vector3.zero;
        }
    }
    
    void OnEnable () {
        CheckCurrentChpater();
    }

    private void CheckCurrentChpater() {
        // Without save data or protagonist data, the map is left untouched.
        if (Singleton<SaveDataManager>.Instance.CurrGameData != null) {

            int currentChapterId = Singleton<StageManager>.Instance.CurrChapterIndex;
            var protagData = Singleton<SaveDataManager>.Instance.CurrProtagData;
            if ( protagData == null) return;

            string mapABName = XUtil.GetMapABNameByCurrentChapter(protagData.CharacterEnum ,currentChapterId);

            if (m_CurrentMap != null) {
                // The chapter is treated as unchanged when the current map's name contains the
                // bundle name, and the existing map is kept.
                bool shouldClearData = m_CurrentMap.name.Contains(mapABName) == false;

                if (shouldClearData == false) {
                    return;
                }
                // chapter change clear chapter data
                MonoBehaviourSingleton<PreloadAssetMono>.Instance.RecycleMapObj(m_CurrentMap.name, m_CurrentMap);
                // Cleared so the request below runs for the new chapter.
                m_CurrentMap = null;
            }

            if (m_CurrentMap == null) {
                // The map may arrive later through CompleteMap, so m_PageAreaS can stay null until
                // then and the page methods do nothing; the last mission set is applied on arrival.
                MonoBehaviourSingleton<PreloadAssetMono>.Instance.GetMapObj(mapABName, CompleteMap);
            }
        }
    }

    /// <summary>
    /// Callback for the map request: prefab and instance are both needed, because the scale comes
    /// from the prefab.
    /// </summary>
    private void CompleteMap(GameObject prefabObj, GameObject instan) {
        m_CurrentMap = instan;
        AppendChapterNewMap(prefabObj, m_CurrentMap);
    }

    private void AppendChapterNewMap(GameObject prefabObj, GameObject mapObj) {
        if (mapObj == null) {
            return;
        }

        m_CurrentMap = mapObj;
        m_MapTransform = mapObj.GetComponent<RectTransform>();
        mapObj.transform.SetParent(m_AppendRoot);
        var oriScale = m_MapTransform.localScale;
        m_MapTransform.ResetLocalPropertyS();
        // The scale is copied from the prefab after the local properties are reset.
        m_MapTransform.localScale = prefabObj.GetComponent<RectTransform>().localScale;
        mapObj.SetActive(true);

        Vector2 mapSize = m_MapTransform.sizeDelta;

        // Example: size 2000x1000 at scale 1.5 → half extents 1500x750. Abs keeps a negative scale
        // from flipping the bounds, which run from -(1500,750) to (1500,750).
        var movableArea = mapSize * m_MapTransform.transform.localScale.x * 0.5f;
        var movableAreaVector = new Vector2(Mathf.Abs(movableArea.x), Mathf.Abs(movableArea.y));

        m_MapMove.SetTarget(mapObj.transform);
        m_MapMove.SetRect(-movableAreaVector, movableAreaVector);

        // Collected once per map; by default GetComponentsInChildren skips inactive children.
        m_PageAreaS  = mapObj.GetComponentsInChildren<MapArea_Page>();
        if (m_MissionIdS != null) {
            RefreshMission(m_MissionIdS);
        }

        // Any earlier target belonged to the previous map.
        ClearMoveTarget();
    }

    public void SelectePage( int pageId, int missionId) {
        InitView();

        if (m_InitView && m_PageAreaS != null) {
            ClearMoveTarget();
            // Every page is told the selection; if several report Selected, the last one becomes
            // the move target.
            for (int i = 0; i < m_PageAreaS.Length; i++) {
                m_PageAreaS[i].Select(pageId ,missionId );

                if ( m_PageAreaS[i].Selected ) {
                    m_MoveTarget = m_PageAreaS[i];
                }
            }
        }


        if ( m_MoveTarget ) {

            // Example: page point (300,-100) at map scale 2 → the map is moved to (-600,200).
            var moveToPoint = -m_MoveTarget.point * m_MapTransform.transform.localScale.x;

            m_MapMove.SetMovePoint(moveToPoint , false);
        }
    }

    public void SlideMap( Vector2 moveDirection) {
        m_MapMove.SetMoveDirection(moveDirection);
    }

    public void ClearDirection() {
        m_MapMove.ClearMoveDirection();
    }

    public void ValidFlashMission( bool valid) {
        if (m_InitView  && m_PageAreaS != null) {
            for (int i = 0; i < m_PageAreaS.Length; i++) {
                m_PageAreaS[i].ValidFlashMissionMark = valid;
            }
        }
    }

    public void ValidCanvas( bool valid) {
        if (m_InitView  && m_PageAreaS != null) {
            for (int i = 0; i < m_PageAreaS.Length; i++) {
                m_PageAreaS[i].ValidCanvas = valid;
            }
        }
    }

    public void HideCanvas() {
        if (m_InitView  && m_PageAreaS != null) {
            for (int i = 0; i < m_PageAreaS.Length; i++) {
                m_PageAreaS[i].HideCanvas();
            }
        }
    }

    public void RefreshMission(HashSet<int> missionIdS) {
        // The set is stored even without a map, so it is reapplied in AppendChapterNewMap; the set
        // itself must not be null.
        m_MissionIdS = missionIdS;
        // Flags from the previous set are cleared first.
        HideMissionS();
        var iter = missionIdS.GetEnumerator();
        while ( iter.MoveNext()) {
            var missionConfig = AbsSingleton<ConfigManager>.Instance.GetMissionConfig(iter.Current);
            if ( missionConfig != null) {
                // Map nodes are named by map page id, so the real page id is converted first.
                var pageData = ConfigManager.PageDatas.GetData(missionConfig.DestPageId);
                ActiveMission(pageData ? pageData.GetPageIdInMap : missionConfig.DestPageId , missionConfig.IsMainQuest > 0);
            }
        }
    }

    private void HideMissionS() {
        if (m_InitView  && m_PageAreaS != null) {
            for (int i = 0; i < m_PageAreaS.Length; i++) {
                m_PageAreaS[i].HideMissionFlag();
            }
        }
    }

    private void ActiveMission( int pageId , bool isMainLine ) {
        // Only the first page whose id matches gets the flag.
        if (m_InitView && m_PageAreaS != null) {
            for (int i = 0; i < m_PageAreaS.Length; i++) {

                if ( m_PageAreaS[i].PageID == pageId) {
                    m_PageAreaS[i].ShowMissionFlag(isMainLine);
                    return;
                }
            }
        }
    }

    public void TransferActiveS(HashSet< int> pageIds ) {
    }

    void Update() {
        UpdateArrowVisible();
    }

    void UpdateArrowVisible() {

        // Pages and m_MapTransform are set together when a map attaches, so this guard covers
        // both.
        if ( m_PageAreaS != null && m_PageAreaS.Length > 0  ) {
            MapArea_Page playerPoint =  null;
            MapArea_Page targetPoint = null;

            for (int i = 0; i < m_PageAreaS.Length; i++) {
                var area = m_PageAreaS[i];
                // A page that is the player point is never taken as the target; if several match,
                // the last one of each kind wins.
                if ( area.IsPlayerPoint) {
                    playerPoint = area;
                }
                else if ( area.Selected) {
                    targetPoint = area;
                }
            }

            var panelSize   = m_RectTransform.sizeDelta * 0.5f;
            // Both are the panel's half size; topRight is passed negated as the lower-left corner.
            var topRight    = m_RectTransform.sizeDelta * 0.5f;

            float mapScaleX = m_MapTransform.transform.localScale.x;

            if (playerPoint != null) {
                // The page position in panel space. Example: page at (100,50), scale 2, map at
                // (-300,0) → (-100,100).
                var playerPos = playerPoint.RTransform.anchoredPosition * mapScaleX + m_MapTransform.anchoredPosition;
                var playerRect = new Rect(playerPos - playerPoint.RTransform.sizeDelta * mapScaleX * 0.5f ,playerPoint.RTransform.sizeDelta * mapScaleX );
                // Any overlap with the panel counts as visible and hides the arrow by scaling it
                // to zero.
                bool playerRectOverlap = m_SelfArea.Overlaps(playerRect);
                m_PlayerArrow.localScale  = playerRectOverlap ? Vector3.zero : Vector3.one;

                if ( !playerRectOverlap ) {
                    Vector3 arrowPosition = Vector3.zero;
                    Quaternion arrowRotation = Quaternion.identity;
                    // Arrow position and rotation are returned through the ref arguments.
                    XUtil.CaculateArrowInRect2D(playerPos ,panelSize, -topRight, ref arrowPosition , ref arrowRotation);
                    m_PlayerArrow.anchoredPosition = arrowPosition;
                    m_PlayerArrow.localRotation = arrowRotation;
                }
            }
                
            if (targetPoint != null) {
                var targetPos = targetPoint.RTransform.anchoredPosition * mapScaleX + m_MapTransform.anchoredPosition ;
                var targetRect = new Rect(targetPos - targetPoint.RTransform.sizeDelta * mapScaleX * 0.5f, targetPoint.RTransform.sizeDelta * mapScaleX);
                // Same visibility test as for the player, applied to the selected page.
                bool targetRectOverlap = m_SelfArea.Overlaps(targetRect);
                m_MissionArrow.localScale = targetRectOverlap ? Vector3.zero : Vector3.one;

                if ( !targetRectOverlap) {
                    Vector3 arrowPosition = Vector3.zero;
                    Quaternion arrowRotation = Quaternion.identity;
                    XUtil.CaculateArrowInRect2D(targetPos, panelSize, -topRight, ref arrowPosition, ref arrowRotation);
                    m_MissionArrow.anchoredPosition = arrowPosition;
                    m_MissionArrow.localRotation = arrowRotation;
                }
            }
        }
    }
}
