/*
 * Pools StoryListItem copies of a template. AddStoryItem takes a free item or instantiates one,
 * parents it under this HUD and fills it. When an item's fade ends, it calls back into
 * RemoveStoryItem, which recycles it into the free list for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class StoryListHUD : UIBase
{


    public StoryListItem StoryPrafb;
    private List<StoryListItem> m_ValidStoryList = new List<StoryListItem>();
    private LinkedList<StoryListItem> m_InvalidStoryS = new LinkedList<StoryListItem>();
    
	public void Awake()
    {
        // The template is kept inactive, so clones start inactive until Active is called.
        StoryPrafb.gameObject.SetActive(false);
    }


    public void AddStoryItem(StoryItem newStoryItem, int number)
    {

        StoryListItem item = SpawnStoryItem();

        m_ValidStoryList.Add(item);
        if (item != null)
        {
            item.Active();
            item.SetStoryItem(newStoryItem, number);
        }
    }

    private void RemoveStoryItem(StoryListItem storyListItem)
    {
        if (storyListItem != null)
        {
            storyListItem.Recycle();
            m_ValidStoryList.Remove(storyListItem);
            // Free items are reused first in, first out by SpawnStoryItem.
            m_InvalidStoryS.AddLast(storyListItem);
        }
    }

    private StoryListItem SpawnStoryItem()
    {

        StoryListItem ctrl = null;
        if (m_InvalidStoryS.Count > 0)
        {
            ctrl = m_InvalidStoryS.First.Value;
            m_InvalidStoryS.RemoveFirst();
        }
        if (ctrl == null)
        {
            ctrl = CreateSkillCtrl();
        }

        ctrl.transform.parent = this.transform;
        ctrl.transform.ResetLocalPropertyS();
        return ctrl;
    }

    private StoryListItem CreateSkillCtrl()
    {
        StoryListItem ctrl = Instantiate(StoryPrafb);
        // Registered once at creation; the item invokes it from its Hide.
        ctrl.AddHideAct(RemoveStoryItem);
        return ctrl;
    }
}
