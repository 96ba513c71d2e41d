/*
 * Lets the player choose how many times to combine a story item into another item, then spends the
 * inputs and grants the result on confirm. The item's SynthesisRule gives the cost per craft in
 * element 0 and the target item id in element 1. Left and right presses step the count by one.
 * Holding them repeats steps at an interval that shrinks from InitHoldInterval toward
 * EndHoldInterval. The tip text switches between two messages depending on whether enough items
 * are owned. Confirming without enough items shows a warning tip and closes the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IntercationSynthesisTipWindow : CustomTipWindow
{
    private float _currHoldInterval;
    private float _increaseTime;

    /// <summary>
    /// The setter clamps to zero and always redraws the texts, so every change through this
    /// property needs _storyItem to be set already, because UpdateNumberTxt reads it.
    /// </summary>
    private int ItemCount
    {
        set
        {
            _itemCount = Mathf.Max(value, 0);
            UpdateNumberTxt();
        }
        get
        {
            return _itemCount;
        }
    }

    XTextMeshUGUI _txtNumber;
    XTextMeshUGUI _txtTarget;
    XButton _btnLeft;
    XButton _btnRight;
    StoryItem _storyItem;
    private int _itemCount;
    public float InitHoldInterval = 2.0f;
    public float EndHoldInterval = 1.0f;
    public float LerpIntervalTime = 2.0f;
    protected override void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;
            m_Button = transform.FindComponentAtPath<XButton>("Frame");
            m_TipContent = transform.FindComponentAtPath<XTextMeshUGUI>("Text");
            _txtNumber = transform.FindComponentAtPath<XTextMeshUGUI>("Number");
            _txtTarget = transform.FindComponentAtPath<XTextMeshUGUI>("TargetItem");
            _btnLeft = transform.FindComponentAtPath<XButton>("Left");
            _btnRight = transform.FindComponentAtPath<XButton>("Right");

            // The m_bInitView guard ensures these listeners are added only once.
            _btnLeft.onClick.AddListener(OnClickLeft);
            _btnRight.onClick.AddListener(OnClickRight);

            _currHoldInterval = InitHoldInterval;
        }
    }

    private void OnClickRight()
    {
        // Clicks are ignored until SetStoryItem has supplied an item.
        if (_storyItem != null)
        {
            ++ItemCount;
        }
    }

    private void OnClickLeft()
    {
        if (_storyItem != null)
        {
            --ItemCount;
        }
    }

    protected override void DoConfirm()
    {
        base.DoConfirm();
        OnSynthesisStoryItem();
    }

    public void OnSynthesisStoryItem()
    {
        // With a count of zero, save data is left untouched and no sound plays.
        if (ItemCount > 0)
        {
            int num = 0;
            int target = 0;
            StoryItemConfigure.SynthesisRuleList rule = _storyItem.ConfigData.SynthesisRule;
            // A rule with fewer than two entries leaves num and target at 0.
            if (rule.Count > 1)
            {
                num = rule[0];
                target = rule[1];
            }

            // Example: with rule [3, 7] and ItemCount 2, this removes 6 of this item and adds 2 of
            // item 7.
            Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(_storyItem.Id, - ItemCount * num);
            Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(target, ItemCount);
            Singleton<AudioManager>.Instance.PlayUISound(EUISound.UseStory);
        }
    }

    private void UpdateNumberTxt()
    {
        _txtNumber.SetNumber(ItemCount);
        int num = 0;
        int target = 0;
        var rule = _storyItem.ConfigData.SynthesisRule;
        if (rule.Count > 1)
        {
            num = rule[0];
            target = rule[1];
        }

        // Example: cost 3 and count 4 needs 12; owning 10 selects text 1279, and owning 12 or more
        // selects 1283.
        var isNotEnough = (ItemCount * num) > _storyItem.Count;
        if (isNotEnough)
        {
            m_TipContent.SetMultipleLText(1279, MultipleLanguageParam.GetParame(ItemCount * num, ELanguageParamType.Number, _storyItem.NameId, ELanguageParamType.languageId));
        }
        else
        {
            m_TipContent.SetMultipleLText(1283, MultipleLanguageParam.GetParame(ItemCount * num, ELanguageParamType.Number, _storyItem.NameId, ELanguageParamType.languageId));
        }

        _txtTarget.SetMultipleLText(XUtil.GetItemNameLanguageId(target));
    }

    public void SetStoryItem(StoryItem story)
    {
        InitView();
        _storyItem = story;
        ItemCount = 1;
        UpdateNumberTxt();
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.Game_LeftArrow:
            case EInGameCommand.UI_Left:
                {
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        OnClickLeft();
                        inCmdState.Do();
                    }
                    else if (inCmdState.InputState == EInputState.Hold)
                    {
                        OnHoldLeft();
                        inCmdState.Do();
                    }
                    else
                    {
                        // Any other input state on the arrow resets the repeat interval, so the
                        // next hold starts at the slow rate again.
                        _currHoldInterval = InitHoldInterval;
                    }
                }
                break;
            case EInGameCommand.Game_RightArrow:
            case EInGameCommand.UI_Right:
                {
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        OnClickRight();
                        inCmdState.Do();
                    }
                    else if (inCmdState.InputState == EInputState.Hold)
                    {
                        OnHoldRight();
                        inCmdState.Do();
                    }
                    else
                    {
                        _currHoldInterval = InitHoldInterval;
                    }
                }
                break;
            case EInGameCommand.UI_Confirm:
                {
                    // This branch acts only when there are too few items; with enough items the
                    // command passes on to the base handler.
                    if (inCmdState.InputState == EInputState.Press && !IsOkSynthesis())
                    {
                        Singleton<UIManager>.Instance.HideUI(UIType);
                        inCmdState.Do();
                    }
                }
                break;
        }

        base.HandleInputCommand(inCmdState);
    }

    private bool IsOkSynthesis()
    {
        int num = 0;
        int target = 0;
        var rule = _storyItem.ConfigData.SynthesisRule;
        if (rule.Count > 1)
        {
            num = rule[0];
            target = rule[1];
        }

        var result = (ItemCount * num) <= _storyItem.Count;
        if (!result)
        {
            // The warning tip is given this window's submit callback.
            Singleton<UIManager>.Instance.ShowTip(1241, null, m_OnSubmitCall);
        }

        return result;
    }

    private void UpdateInterval()
    {
        // This rate closes the gap over LerpIntervalTime seconds; with the defaults, (2 - 1) / 2
        // takes 0.5 s off the interval per second held.
        float increasePreSecond = (InitHoldInterval - EndHoldInterval) / LerpIntervalTime;
        _currHoldInterval = XMath.LinearLerp(_currHoldInterval, EndHoldInterval, increasePreSecond * Time.unscaledDeltaTime, true);
    }

    private bool IsTickChangeCount()
    {
        _increaseTime += Time.unscaledDeltaTime;
        if (_increaseTime >= _currHoldInterval)
        {
            // Keeping the remainder instead of zeroing it carries leftover time into the next
            // step.
            _increaseTime = _increaseTime % _currHoldInterval;
            return true;
        }

        return false;
    }

    private int SynthesisMax
    {
        get
        {
            int ret = 0;

            var rule = _storyItem.ConfigData.SynthesisRule;
            if (rule.Count > 0)
            {
                ret = rule[0];
            }

            // Example: cost 3 and 10 owned gives 10 / 3 rounded down, minus one, which is 2. A
            // cost of 0 or a missing rule gives 0.
            return ret > 0 ? Mathf.FloorToInt(_storyItem.Count / ret) - 1 : ret;
        }
    }

    private bool CanChangeHold
    {
        get
        {
            // Holding right steps only while the count is at most SynthesisMax, so a hold can
            // reach SynthesisMax + 1. That is the most crafts the owned amount pays for (3 in the
            // example above). Single presses are not limited by this check.
            return ItemCount >= 0 && ItemCount <= SynthesisMax;
        }
    }

    private void OnHoldRight()
    {
        if (_storyItem != null && CanChangeHold)
        {
            UpdateInterval();
            if (IsTickChangeCount())
            {
                ItemCount = Mathf.Min(_storyItem.Count, ItemCount + 1);
            }
        }
    }

    private void OnHoldLeft()
    {
        if (_storyItem != null && ItemCount >= 0)
        {
            UpdateInterval();
            if (IsTickChangeCount())
            {
                // Holding left never takes the count below zero.
                ItemCount = Mathf.Max(0, ItemCount - 1);
            }
        }
    }
}
