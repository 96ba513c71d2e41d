/*
 * Shows story items the player has received, one at a time. AddNewItem stores the item and
 * displays it at once when nothing is on screen. A Confirm press clears the current item and shows
 * the next one, or returns to the previous UI when none remain. OnHide drops the current item and
 * everything pending, and OnShow plays the pickup sound one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

/// <summary>
/// 显示获得剧情道具的UI
/// </summary>
public class ShowMessageWindow : WindowBase
{
    private Image m_IconImg;
    private XTextMeshUGUI m_ItemName;
    private XTextMeshUGUI m_ItemDescription;
    /// <summary>
    /// Pending items; ItemMessage shows no Equals override, so entries are distinct by reference.
    /// </summary>
    private HashSet<ItemMessage> m_StoryItemS = new HashSet<ItemMessage>();
    /// <summary>
    /// Non-null while an item is displayed; AddNewItem shows a new item only when this is null.
    /// </summary>
    private ItemMessage m_CurrItem;
    private StringBuilder m_NameBuilder = new StringBuilder();

    private bool m_bInitView = false;

    // Use this for initialization
    private void Awake()
    {
        InitView();
    }

    [UnityEngine.ContextMenu("PreView")]
    public void ShowMsg()
    {
        // Sample item used by the inspector context menu for preview.
        var itemMsg = new ItemMessage("ss", 1, 2001, 100);
        AddNewItem(itemMsg);
    }

    public void AddNewItem(ItemMessage message)
    {
        m_StoryItemS.Add(message);
        if (m_CurrItem == null)
        {
            ShowStoryMessage();
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(DelayPlayAudio());
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Clearing here lets the next AddNewItem display at once.
        m_CurrItem = null;
        m_StoryItemS.Clear();
    }

    private IEnumerator DelayPlayAudio()
    {
        yield return null;
        Singleton<AudioManager>.Instance.PlayUISound(EUISound.GetItem);
    }

    private void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;
            m_IconImg = transform.FindComponentAtPath<Image>("ItemIcon");
            m_ItemName = transform.FindComponentAtPath<XTextMeshUGUI>("ItemName");
            m_ItemDescription = transform.FindComponentAtPath<XTextMeshUGUI>("ItemDescription");
        }
    }

    private bool ShowStoryMessage()
    {
        bool bSucceed = false;

        if (m_StoryItemS.Count > 0)
        {
            HashSet<ItemMessage>.Enumerator setEnumerator = m_StoryItemS.GetEnumerator();
            // Takes whichever item the set enumerates first, which HashSet does not tie to
            // insertion order.
            setEnumerator.MoveNext();
            m_CurrItem = setEnumerator.Current;
            m_StoryItemS.Remove(m_CurrItem);

            if (m_CurrItem != null)
            {
                ImageExtend.OrderSetSprite(m_IconImg, m_CurrItem.IconName, true);
                m_NameBuilder.Length = 0;
                // The shown name is prefix, then localized name, then count suffix. For example,
                // with count 3 and no custom prefix it is text 1244, the name, and "  X   3".
                m_NameBuilder.Append(PrefixName(m_CurrItem));
                m_NameBuilder.Append(Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(m_CurrItem.ItemNameId));
                m_NameBuilder.Append(SuffixNumber(m_CurrItem));
                m_ItemName.SetText(m_NameBuilder);
                m_ItemDescription.SetMultipleLText(m_CurrItem.ItemDescriptionId);
            }
            bSucceed = true;
        }
        return bSucceed;
    }

    private string SuffixNumber(ItemMessage m_CurrItem)
    {
        // Only counts above 1 get a suffix.
        return m_CurrItem.ItemNumber > 1 ? "  X   " + m_CurrItem.ItemNumber : string.Empty;
    }

    private string PrefixName(ItemMessage m_CurrItem)
    {
        // A positive custom prefix wins. Otherwise a positive count uses text 1244, a negative
        // count uses 1245, and zero gets no prefix.
        if(m_CurrItem.ItemPrefix>0)
        {
            return Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(m_CurrItem.ItemPrefix);
        }
        if(m_CurrItem.ItemNumber>0)
        {
            return Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(1244f);
        }
        else if(m_CurrItem.ItemNumber<0)
        {
            return Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(1245f);
        }
        return string.Empty;
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        EInGameCommand cmd = inCmdState.InputCommand;
        switch (cmd)
        {
            case EInGameCommand.UI_Confirm:
                if (inCmdState.InputState == EInputState.Press)
                {
                    // The current item is cleared first so ShowStoryMessage can take the next one;
                    // the back sound plays whether or not the window closes.
                    m_CurrItem = null;
                    if (!ShowStoryMessage())
                    {
                        Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    }
                    PlayBackAudio();
                    inCmdState.Do();
                }
                break;
        }
        base.HandleInputCommand(inCmdState);
    }

    public class ItemMessage
    {
        public string IconName
        {
            get;
            private set;
        }

        public int ItemNumber
        {
            get;
            private set;
        }

        public int ItemNameId
        {
            get;
            private set;
        }

        public int ItemDescriptionId
        {
            get;
            private set;
        }

        public int ItemPrefix
        {
            get;
            private set;
        }

        /// <summary>
        /// Leaves every property at its default.
        /// </summary>
        public ItemMessage()
        {
        }

        public ItemMessage(string iconName, int number, int nameId, int descriptionId, int customPrefix = 0)
        {
            IconName = iconName;
            ItemNumber = number;
            ItemNameId = nameId;
            ItemDescriptionId = descriptionId;
            ItemPrefix = customPrefix;
        }
    }
}
