/*
 * Fills a tooltip panel for one skill item. Child objects and components are found once by fixed
 * paths. RefreshSkill then stores the item and rewrites the name, description, image, video and
 * unlock condition. A master-root item shows only its name and description. A node item also shows
 * an optional image, an optional video and an essence-item cost. Clips arrive asynchronously from
 * the preload singleton and play when the callback fires.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class ArtifactSkillTip : MonoBehaviour
{
    #region Varivale
    //请只引用UguiObject
    private VideoPlayer m_SkillVideo;
    private ArtifactSkillItem m_SkillItem;
    private XTextMeshUGUI m_SkillName;
    private XTextMeshUGUI m_SkillDescription;
    private XTextMeshUGUI m_SkillCondition;
    private Image m_SkillImag;
    private GameObject m_SkillImageObj;
    private GameObject m_SkillVideoObj;
    private GameObject m_SkillConditionObj;
    private bool m_Initialize;

    private RectTransform m_RTransform;

    /// <summary>
    /// Looks up the RectTransform on first access and reuses it afterwards.
    /// </summary>
    public RectTransform RTransform
    {
        get
        {
            if (m_RTransform == null)
            {
                m_RTransform = this.GetComponent<RectTransform>();
            }
            return m_RTransform;
        }
    }
    #endregion

    #region unity
    void Awake()
    {
        InitView();
    }
    #endregion

    #region 外部接口
    public void RefreshSkill(ArtifactSkillItem skillItem)
    {
        m_SkillItem = skillItem;

        // RefreshSkill can run before Awake, and the m_Initialize guard makes the lookups happen
        // once, whichever call comes first.
        InitView();
        RefreshView();
    }

    #endregion


    #region Method
    void InitView()
    {
        if (!m_Initialize)
        {
            m_Initialize = true;

            // Find(...).gameObject needs each named child to exist under this transform.
            m_SkillImageObj = this.transform.Find("ImageChild").gameObject;
            m_SkillVideoObj = this.transform.Find("VideoChild").gameObject;
            m_SkillConditionObj = this.transform.Find("ConditionChild").gameObject;


            m_SkillName = this.transform.FindComponentAtPath<XTextMeshUGUI>("NameChild/Name");
            m_SkillDescription = this.transform.FindComponentAtPath<XTextMeshUGUI>("DescriptionChild/Description");
            m_SkillImag = this.transform.FindComponentAtPath<Image>("ImageChild/SkillImage");
            m_SkillCondition = this.transform.FindComponentAtPath<XTextMeshUGUI>("ConditionChild/Condition");
            m_SkillVideo = this.transform.FindComponentAtPath<VideoPlayer>("VideoChild/SkillVideo");

            // playOnAwake is off so the player only starts from OnVideoReturn, and looping keeps
            // the clip repeating once it does.
            m_SkillVideo.isLooping = true;
            m_SkillVideo.playOnAwake = false;
        }
    }

    void RefreshView()
    {
        // Master root takes precedence. If the item is neither master root nor has node data,
        // nothing is rewritten and the previous content stays on screen.
        if (m_SkillItem.IsMasterRoot)
        {
            this.RefreshName(m_SkillItem.MasterSkillId);
            this.RefreshDescription(m_SkillItem.MasterSkillId);
            this.RefreshImage(string.Empty);
            this.RefreshVideo(string.Empty);
            // Passing -1 hides the condition row, because RefreshUnLock only shows it for a
            // positive item id.
            this.RefreshUnLock(-1, -1);
        }
        else if (m_SkillItem.SkillNodeD != null)
        {
            Artifact.SkillNodeData skillNodeData = m_SkillItem.SkillNodeD;

            this.RefreshName(skillNodeData.SkillId);
            this.RefreshDescription(skillNodeData.SkillId);
            this.RefreshImage(skillNodeData.DescriptionImageName);
            this.RefreshVideo(skillNodeData.DescriptionVideoName);
            this.RefreshUnLock(XUtil.GetGGC().EssenceItemId, skillNodeData.UnlockItemAmount);
        }
    }

    void RefreshName(int skillId)
    {
        m_SkillName.SetMultipleLText(XUtil.GetSkillNameLanguageId(skillId));
    }

    void RefreshDescription(int skillId)
    {
        m_SkillDescription.SetMultipleLText(XUtil.GetSkillDescriptionLanguageId(skillId));
    }

    void RefreshImage(string name)
    {
        // A null or empty name hides the whole image child instead of showing a blank sprite.
        if (string.IsNullOrEmpty(name))
        {
            m_SkillImageObj.SetActive(false);
            return;
        }

        m_SkillImageObj.SetActive(true);
        m_SkillImag.OrderSetSprite(name, false);
    }

    void RefreshVideo(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            m_SkillVideoObj.SetActive(false);
            return;
        }

        m_SkillVideoObj.SetActive(true);
        // The old clip is stopped and cleared before the new load is requested, so it does not
        // keep showing while the request is pending.
        StopVideo();
        this.SetupContent(name);
    }


    void RefreshUnLock(int itemId, int itemAmount)
    {
        if (itemId > 0)
        {
            m_SkillConditionObj.SetActive(true);
            // The item id is passed as a language parameter and the amount as a number into the
            // localized condition text.
            m_SkillCondition.SetMultipleLText(1221, MultipleLanguageParam.GetParame(itemId, ELanguageParamType.languageId, itemAmount, ELanguageParamType.Number));
        }
        else
        {
            m_SkillConditionObj.SetActive(false);
            // The text is emptied as well as hidden, so no stale condition appears when the row is
            // shown again.
            m_SkillCondition.EmptyLText();
        }
    }


    public void SetupContent(string videoName)
    {
        if (!string.IsNullOrEmpty(videoName))
        {
            MonoBehaviourSingleton<PreloadAssetMono>.Instance.loadAssetVideo(videoName, OnVideoReturn);
        }
    }


    /// <summary>
    /// Runs when the preload loader returns a clip. It assigns the clip, prepares it and starts
    /// playback, and the isLooping set in InitView makes it repeat.
    /// </summary>
    private void OnVideoReturn(string orderName, VideoClip clip)
    {
        m_SkillVideo.source = VideoSource.VideoClip;
        m_SkillVideo.clip = clip;
        m_SkillVideo.Prepare();
        m_SkillVideo.Play();
    }

    private void StopVideo()
    {
        m_SkillVideo.Stop();
        m_SkillVideo.clip = null;
        m_SkillVideo.targetTexture.Release();
    }
    #endregion
}
