/*
 * Lists the protagonist's wearable stories in a scrollable grid and reports selections and clicks
 * to callbacks registered by the parent menu. OnShow rebuilds the grid each time, placing worn
 * stories before unworn ones, and selects the first item. Selecting an item clears its new-content
 * mark and forwards the story. Clicking an item forwards the story and then refreshes every item's
 * worn marker and level from save data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 套装栏套装列表
/// </summary>
public class PausePreStoryGridCtrl : MonoBehaviour
{
    public GameObject MenuContainer;
    public GameObject MenuItem;
    public Transform MenuRoot;
    public UIContainerInitializeVo.GridContainerVo StoryGridVo;
    public ScrollRect StoryScrollRect;
    private UIGridContainer<PauseStoryItem> _storyContainer;
    private bool _bInitialize;
    private System.Action<StoryItem> _onSelectAct;
    private System.Action<StoryItem> _onClickAct;
    /// <summary>
    /// Grid cell bound to one StoryItem; each Refresh reads its worn marker and level from the
    /// current protagonist's save data.
    /// </summary>
    public class PauseStoryItem : UIContainer<PauseStoryItem>.UIGridItem
    {
        public StoryItem Story { get; private set; }
        private Image _imgIcon;
        private Image _imgWore;
        private Text _txtLevel;
        private CheckNewModule _checkModule;

        protected override void OnInitialize(Transform itemTrans)
        {
            _checkModule = itemTrans.FindComponentAtPath<CheckNewModule>("New");
            _imgIcon = itemTrans.FindComponentAtPath<Image>("Icon");
            _imgWore = itemTrans.FindComponentAtPath<Image>("Wore");
            _txtLevel = itemTrans.FindComponentAtPath<Text>("Level");
        }

        /// <summary>
        /// Points the new-content marker at this story's id under the Story module before
        /// refreshing, so the marker tracks the same story the icon shows.
        /// </summary>
        internal void SetStory(StoryItem storyItem)
        {
            Story = storyItem;
            _checkModule.CheckModule = ENewModule.Story;
            _checkModule.CheckId = Story.Id;
            _imgIcon.OrderSetSprite(Story.IconName);
            Refresh();
        }

        public void Refresh()
        {
            _imgWore.enabled = Singleton<SaveDataManager>.Instance.CurrProtagData.IsTakeOnStory(Story.Id);
            _txtLevel.text = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryLevel(Story.Id).ToString();
        }
    }

    internal void InitView()
    {
        if (!_bInitialize)
        {
            _bInitialize = true;
            _storyContainer = UIGridContainer<PauseStoryItem>.CreateGridContainer(MenuContainer, MenuRoot, StoryGridVo);
            // The container gets the scroll view's RectTransform, and the ScrollRect's content is
            // set to the container's content transform, so the scroll view moves the generated
            // items.
            _storyContainer.SetScrollRect(StoryScrollRect.GetComponent<RectTransform>());
            _storyContainer.AddClickItemAct(OnClickItem);
            _storyContainer.AddSelectItemAct(OnSelectItem);
            StoryScrollRect.content = _storyContainer.TransformContent;
        }
    }

	private void OnSelectItem(PauseStoryItem item)
    {
		// A null story skips the mark removal but still reaches the callback as null.
		if(item.Story != null)
			Singleton<GameInfo>.Instance.RemoveModule(ENewModule.Story, item.Story.Id);
        if (_onSelectAct != null)
            _onSelectAct(item.Story);
    }

    private void OnClickItem(PauseStoryItem item)
    {
        if (_onClickAct != null)
            _onClickAct(item.Story);
        // Every item is refreshed after the callback, because the callback may have changed which
        // stories are worn and the markers would otherwise be stale.
        foreach(var story in _storyContainer.GridItemS)
        {
            story.Refresh();
        }
    }

    public void AddSelectAct(System.Action<StoryItem> act)
    {
        // Removing before adding keeps one registration per delegate, so registering the same
        // handler twice still calls it once.
        _onSelectAct -= act;
        _onSelectAct += act;
    }

    public void AddClickAct(System.Action<StoryItem> act)
    {
        _onClickAct -= act;
        _onClickAct += act;
    }

    public void Select(int stoyId)
    {
        // Every item whose story id matches is selected; an id with no item selects nothing.
        foreach(var p in _storyContainer.GridItemS)
        {
            if (p.Story.Id == stoyId)
                p.Select();
        }
    }

    internal void OnShow()
    {
        gameObject.SetActive(true);
        RebuildStoryItems();
    }

    private void RebuildStoryItems()
    {
        // 已经装备的和未装备的分开，然后合并处理
        List<StoryItem> wore = new List<StoryItem>();
        List<StoryItem> left = new List<StoryItem>();
        // When DisableWearArt is set, both lists stay empty, so the grid is rebuilt with zero
        // items and nothing is selected.
        if (!Singleton<GameInfo>.Instance.DisableWearArt)
        {
            Dictionary<int, StoryItem> list = Singleton<SaveDataManager>.Instance.CurrProtagData.StoryItems;
            foreach (var story in list)
            {
                // Only stories whose CanWear equals 1 are listed.
                if (story.Value.ConfigData.CanWear == 1)
                {
                    var isTaked = Singleton<SaveDataManager>.Instance.CurrProtagData.IsTakeOnStory(story.Value.Id);
                    if (isTaked)
                    {
                        wore.Add(story.Value);
                    }
                    else
                    {
                        left.Add(story.Value);
                    }
                }
            }

            // Each group is sorted by ascending Order, and then the unworn group is appended. Worn
            // orders 5 and 2 with unworn orders 3 and 1 give the sequence 2, 5, 1, 3.
            wore.Sort(delegate (StoryItem x, StoryItem y)
            {
                return x.ConfigData.Order - y.ConfigData.Order;
            });
            left.Sort(delegate (StoryItem x, StoryItem y)
            {
                return x.ConfigData.Order - y.ConfigData.Order;
            });
            wore.AddRange(left);
        }
        // 生成符咒列表
        List<PauseStoryItem> storyItems = _storyContainer.RecycleAndCreateItemS(MenuItem, wore.Count);
        for (int i = 0; i < storyItems.Count; i++)
        {
            PauseStoryItem item = storyItems[i];
            item.SetStory(wore[i]);
            if (i == 0)
                item.Select();
        }
        MenuItem.SetActive(false);
    }

    internal void OnHide()
    {
        gameObject.SetActive(false);
    }
}
