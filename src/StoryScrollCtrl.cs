/*
 * Shows story notices as a stack of StoryScrollItem entries that slide between fixed slot
 * positions. OnShow records the world position of each cached item once as a slot. ShowStory
 * places a new entry at the last slot, taking its height from the soul point HUD when that UI
 * exists, then moves every shown entry toward its slot. New entries come from faded ones first,
 * then the unused cache, then the oldest shown one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryScrollCtrl : HUDBase
{
    bool _bInitilaze;

    [Header("设置参数")]
    public List<StoryScrollItem> CacheStoryItems = new List<StoryScrollItem>();
    public float FadeDelay = 1f;
    public float FadeDuration = 1f;
    public float LerpSpeed = 1f;
    List<Vector3> LerpPoints = new List<Vector3>();


    LinkedList<StoryScrollItem> _showStoryItems = new LinkedList<StoryScrollItem>();

    private void Awake()
    {
        InitView();
    }

    void InitView()
    {
        if (!_bInitilaze)
        {
            _bInitilaze = true;

            foreach (var item in CacheStoryItems)
            {
                item.Hide();
            }
        }
    }

    protected override void OnShow()
    {
        // Slots are recorded only once, so later OnShow calls keep the first positions; ShowStory
        // needs at least one slot.
        if (LerpPoints.Count == 0)
        {
            foreach (var item in CacheStoryItems)
            {
                LerpPoints.Add(item.transform.position);
            }
        }
    }

    [ContextMenu("测试")]
    public void Test()
    {
        var datalist = Singleton<SaveDataManager>.Instance.CurrProtagData.StoryItems;
        foreach (var item in datalist)
        {
            ShowStory(item.Value, 1);
            break;
        }
    }

    public void ShowStory(StoryItem item, int count)
    {
        var scrollItem = GetStoryScrollItem();
        var lerpPos = LerpPoints[LerpPoints.Count - 1];
        var soulPointHUD = Singleton<UIManager>.Instance.GetUI<SoulPointHUDCtrl>(EMenuType.SoulPointHUD);
        if (soulPointHUD != null)
        {
            lerpPos.y = soulPointHUD.transform.position.y;
        }
        scrollItem.Show(lerpPos, item, count, FadeDelay, FadeDuration);
        _showStoryItems.AddLast(scrollItem);
        UpdateItmesPosition();
    }

    private void UpdateItmesPosition()
    {
        // Shown entries fill the last slots in order, oldest first: with 4 slots and 2 entries,
        // the oldest goes to slot 2 and the newest to slot 3.
        int posCount = LerpPoints.Count - _showStoryItems.Count;
        foreach (var item in _showStoryItems)
        {
            if (posCount < LerpPoints.Count)
            {
                Vector3 lerpPos = LerpPoints[posCount];
                item.SetLerpPoints(lerpPos, LerpSpeed);
                posCount += 1;
            }
        }
    }

    private StoryScrollItem GetStoryScrollItem()
    {
        StoryScrollItem item = null;
        // An entry whose alpha has reached zero is reused and taken out of the list, so ShowStory
        // can append it at the end.
        foreach (var tempItem in _showStoryItems)
        {
            if (!tempItem.Valid)
            {
                item = tempItem;
                break;
            }
        }

        if (item != null)
        {
            _showStoryItems.Remove(item);
            return item;
        }

        if (item == null && CacheStoryItems.Count > 0)
        {
            item = CacheStoryItems[0];
            CacheStoryItems.RemoveAt(0);
        }

        if(item!= null)
        {
            return item;
        }

        if (item == null && _showStoryItems.Count > 0)
        {
            item = _showStoryItems.First.Value;
            _showStoryItems.RemoveFirst();
        }

        if (item != null)
        {
            _showStoryItems.Remove(item);
            return item;
        }

        return item;
    }
}
