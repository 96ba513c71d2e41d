/*
 * Lets the player choose how many of a story item to consume for soul, then applies it on confirm.
 * The count is passed through XMath.RepeatScalar with bounds 1 and one past the owned amount. The
 * tip text shows the item name, the count and the total soul, which is SoulWhenUse times the
 * count. Presses step the count by one. Holds step it repeatedly at an interval that shrinks from
 * InitHoldInterval toward EndHoldInterval, and releasing the arrow resets that interval.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IntercationUseTipWindow :CustomTipWindow
{
    private int ItemCount
    {
        set
        {
            // An unchanged value skips the recompute and the redraw.
            if (value != _itemCount)
            {
                // The result is floored to a whole count before it is stored.
                _itemCount = Mathf.FloorToInt(XMath.RepeatScalar(value,1, _storyItem.Count + 1));
                UpdateNumberTxt();
            }
        }
        get
        {
            return _itemCount;
        }
    }

    XTextMeshUGUI _txtNumber;
    XButton _btnLeft;
    XButton _btnRight;
    StoryItem _storyItem;
    private float _currHoldInterval;
    private float _increaseTime;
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
            _btnLeft = transform.FindComponentAtPath<XButton>("Left");
            _btnRight = transform.FindComponentAtPath<XButton>("Right");

            _btnLeft.onClick.AddListener(OnClickLeft);
            _btnRight.onClick.AddListener(OnClickRight);

            _currHoldInterval = InitHoldInterval;
        }
    }

    protected override void DoConfirm()
    {
        base.DoConfirm();
        OnUseStoryItem();
    }

    public void OnUseStoryItem()
    {
        // A count of zero leaves save data untouched and plays no sound.
        if (ItemCount > 0)
        {
            int soulCount = _storyItem.ConfigData.SoulWhenUse;
            // Example: SoulWhenUse 5 and count 3 add 15 soul and remove 3 of the item.
            Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(soulCount * ItemCount);
            Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(_storyItem.Id, -ItemCount);
            Singleton<AudioManager>.Instance.PlayUISound(EUISound.UseStory);
        }      
    }

    private void OnClickRight()
    {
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

    private void UpdateNumberTxt()
    {
        _txtNumber.SetNumber(ItemCount);
        int soulCount = _storyItem.ConfigData.SoulWhenUse;
        // The three parameters fill slots 0 to 2: the item name text, the count, and the total
        // soul.
        m_TipContent.SetMultipleLTextParams(MultipleLanguageParam.GetParame(_storyItem.NameId,ELanguageParamType.languageId, ItemCount, ELanguageParamType.Number, soulCount * ItemCount, ELanguageParamType.Number));
    }

    public void SetStoryItem(StoryItem story)
    {
        InitView();
        _storyItem = story;
        // The setter skips a value equal to the current one, so when the count is already 1
        // nothing is drawn; the explicit refresh below covers that case.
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
                        // Any non-press, non-hold state resets the repeat interval to its slow
                        // starting value.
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
        }

        base.HandleInputCommand(inCmdState);
    }

    private void UpdateInterval()
    {
        // With the defaults, (2 - 1) / 2 shortens the interval by 0.5 s per second held, down to
        // EndHoldInterval.
        float increasePreSecond = (InitHoldInterval - EndHoldInterval) / LerpIntervalTime;
        _currHoldInterval = XMath.LinearLerp(_currHoldInterval, EndHoldInterval, increasePreSecond * Time.unscaledDeltaTime, true);
    }

    private bool IsTickChangeCount()
    {
        _increaseTime += Time.unscaledDeltaTime;
        if (_increaseTime >= _currHoldInterval)
        {
            // Keeping the remainder carries leftover time into the next step instead of dropping
            // it.
            _increaseTime = _increaseTime % _currHoldInterval;
            return true;
        }

        return false;
    }

    private bool CanChangeHold
    {
        get
        {
            // Holds change the count only while it is strictly between 1 and the owned amount, so
            // a hold that starts at 1 or at the top does not move it; presses are not limited by
            // this check.
            return ItemCount > 1 && ItemCount < _storyItem.Count;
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
        if (_storyItem != null && CanChangeHold)
        {
            UpdateInterval();
            if (IsTickChangeCount())
            {
                ItemCount = Mathf.Max(1, ItemCount - 1);
            }
        }
    }

}
