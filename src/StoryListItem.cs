/*
 * Displays one story entry with an icon, a number and a name, then fades it over Duration seconds
 * along AlphaCuve. When the fade ends, it hides itself and reports through the registered hide
 * callback. SetStoryItem looks up the child views once, fills them and restarts the fade timer.
 * Recycle detaches and deactivates the item for pooling.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoryListItem : MonoBehaviour {
    bool m_Initialize;

    public StoryItem DStoryItem { get; private set; }
    public AnimationCurve AlphaCuve;
    public CanvasGroup CanvasAlpha;
    public float Duration = 2f;

    float m_DeltaTime;
    Action<StoryListItem> m_HideAct;
    Image m_Icon;
    XTextMeshUGUI m_Number;
    XTextMeshUGUI m_Name;

    void InitializeView()
    {
        if (!m_Initialize)
        {
            m_Initialize = true;
            m_Icon = transform.FindComponentAtPath<Image>("Icon");
            m_Number = transform.FindComponentAtPath<XTextMeshUGUI>("Number");
            m_Name = transform.FindComponentAtPath<XTextMeshUGUI>("Name");

        }
    }
    public void AddHideAct(Action<StoryListItem> hideAct)
    {
        // Removing before adding keeps the same delegate from being registered twice when an item
        // is reused.
        m_HideAct -= hideAct;
        m_HideAct += hideAct;
    }

    public void SetStoryItem(StoryItem story, int number)
    {
        DStoryItem = story;
        InitializeView();
        UpdateView(story, number);
        StartCrossFadeAlpha();
    }

    public void Recycle()
    {
        DStoryItem = null;
        transform.parent = null;
        gameObject.SetActive(false);
    }

    public void Active()
    {
        gameObject.SetActive(true);
    }

    void UpdateView(StoryItem story, int number)
    {
        if (m_Initialize && story != null)
        {
            m_Icon.OrderSetSprite(story.IconName);
            m_Number.SetNumber(number);

            m_Name.SetMultipleLText(story.NameId);

            // Both texts are white for a positive number and red for zero or below.
            m_Number.color = m_Name.color = number > 0 ? Color.white : Color.red;

        }
    }
    void StartCrossFadeAlpha()
    {
        m_DeltaTime = 0;
    }

    void Hide()
    {
        if (m_HideAct != null)
            m_HideAct(this);
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
		// The curve is sampled at elapsed time over Duration: with Duration 2, one second in it
		// reads AlphaCuve at 0.5. Once elapsed time passes Duration, the item hides on the next
		// frame.
		if(m_DeltaTime > Duration)
        {
            Hide();
            return;
        }
        m_DeltaTime += Time.deltaTime;

        CanvasAlpha.alpha = AlphaCuve.Evaluate(m_DeltaTime / Duration);
	}
}
