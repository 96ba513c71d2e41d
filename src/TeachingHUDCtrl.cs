/*
 * Queues tutorial hints and shows them one at a time. Refresh either overwrites the queued item of
 * the same type or appends a new one. Update shows the head item, counts down its duration and
 * drops it when the time runs out. When the queue is empty, Update hides the HUD. Hiding clears
 * the queue and calls the callback registered through AddHideAct, once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TeachingHUDCtrl : UIBase
{
    private XTextMeshUGUI m_Title;
    private XTextMeshUGUI m_Content;

    private LinkedList<TeachingItem> m_TeachingLink = new LinkedList<TeachingItem>();

    private float m_Duration;

    System.Text.StringBuilder _descriptionText = new System.Text.StringBuilder();

    #region private variable
    private bool m_Initialize;
    /// <summary>
    /// Holds one queued hint. Duration is its remaining display time, reduced by ReduceTime while
    /// the hint is at the head of the queue.
    /// </summary>
    private class TeachingItem
    {
        public int TType { get; private set; }
        public int TitleId { get; private set; }
        public int ContentId { get; private set; }
        public float Duration { get; private set; }

        public void Refresh(int type ,int titleId, int contentId, float duration)
        {
            TType = type;
            TitleId = titleId;
            ContentId = contentId;
            Duration = duration;
        }

        public void ReduceTime(float time)
        {
            Duration -= time;
        }
    }

    private int m_CurrentTitleId = 0;
    private int m_CurrentContentId = 0;
    private Action m_HideAct = null;
    #endregion

    #region public method

    private void Awake()
    {
        InitializeView();
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Clearing on hide means the next show starts with an empty queue rather than leftover
        // hints.
        m_TeachingLink.Clear();
        if (m_HideAct != null)
        {
            m_HideAct();
            // The callback is dropped after it runs, so each registration fires at most once per
            // hide.
            m_HideAct = null;
        }
    }

    private void InitializeView()
    {
        if (!m_Initialize)
        {
            m_Initialize = true;

            m_Title = transform.FindComponentAtPath<XTextMeshUGUI>("Title");
            m_Content = transform.FindComponentAtPath<XTextMeshUGUI>("Content");

            m_Title.EmptyLText();
            m_Content.EmptyLText();
        }
    }

    public void Refresh(int titleId, int contentId ,float duration, int type)
    {
        if (m_Initialize)
        {
            // Calls made before InitializeView has run in Awake are ignored. Refreshing an
            // existing item of the same type keeps its place in the queue but restarts its
            // remaining time with the new duration.
            var exit = false;
            if (m_TeachingLink.Count > 0)
            {
                var item = m_TeachingLink.GetEnumerator();
                while (item.MoveNext())
                {
                    if (item.Current.TType == type)
                    {
                        exit = true;
                        item.Current.Refresh(type, titleId, contentId, duration);
                    }
                }
            }

            if (!exit)
            {
                var teaching = new TeachingItem();
                teaching.Refresh(type ,titleId, contentId, duration);
                m_TeachingLink.AddLast(teaching);
            }

            m_Duration = duration;
        }
    }
    #endregion

    private bool isFinishTeaching { get { return m_TeachingLink.Count == 0; } }

    void Update()
    {
        // An empty queue hides the HUD on every frame until it is refilled.
        if (isFinishTeaching)
        {
            Singleton<UIManager>.Instance.HideUI(UIType);
            return;
        }

        ShowCurrTeaching();
    }

    void ShowCurrTeaching()
    {
        var node = m_TeachingLink.First;
        if (node != null)
        {
            ShowTeaching(node.Value);
            // Only the head item loses time, so later items wait their turn. An item with duration
            // 3 stays up for about 3 seconds of scaled time, and it is removed only once the
            // remaining time drops below zero.
            node.Value.ReduceTime(Time.deltaTime);
            if (node.Value.Duration < 0)
            {
                m_TeachingLink.RemoveFirst();
            }
        }
    }

    void ShowTeaching(TeachingItem info)
    {
        // Text is only reset when the title id or content id changes.
        if (m_CurrentTitleId != info.TitleId || m_CurrentContentId != info.ContentId)
        {
            m_CurrentTitleId = info.TitleId;
            m_CurrentContentId = info.ContentId;
            m_Title.SetMultipleLText(info.TitleId);
            m_Content.SetMultipleLText(info.ContentId);
        }
    }

    public void AddHideAct(Action hideAct)
    {
        // Removing before adding ensures a delegate registered twice is still invoked only once.
        m_HideAct -= hideAct;
        m_HideAct += hideAct;
    }
}
