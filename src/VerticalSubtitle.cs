/*
 * Shows timed subtitle lines stacked vertically in a fixed pool of text slots. AddSubtitleGroup
 * queues lines with start and end times; UpdateSubtitle, given the play time, places each due line
 * in a free slot above the stack, then re-sorts slots by show order so the stack slides into
 * place. Each slot runs its own timer, fade and movement in unscaled time, and once faded clears
 * itself and triggers a relayout through its hide callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VerticalSubtitle : MonoBehaviour
{
    /// <summary>
    /// Spacing between stacked lines, the y of the bottom line, and the lerp speed used for
    /// sliding.
    /// </summary>
    public float TextMeshHeight = 50;
    public float ItemStartY = -480;
    public float ItemMoveSpeed = 10;
    public List<XTextMeshUGUI> TextMeshList;
    /// <summary>
    /// Increasing show counter; slot indexes come from it, so a lower index means shown earlier.
    /// </summary>
    int _increaseIndex = 0;
    private bool _bInitialize = false;

    private List<TextMeshItem> _textMeshItemList = new List<TextMeshItem>();
    private List<SubtitleInfo> _subtitleInfoList = new List<SubtitleInfo>();


    class SubtitleInfo
    {
        public int mlID;
        public float startTime;
        public float endTime;
    }

    public class TextMeshItem
    {
        private RectTransform _rTransform;
        private XTextMeshUGUI _xTextMesh;
        private bool _bInitialize = false;
        public int index { get; private set; }

        private float _speed;
        private Vector2? _targetPostion;
        private float? _targetAlpha;
        private float _showTime;
        private Action _hideAction;

        public Vector2 CurrentPost
        {
            get
            {
                return _rTransform.anchoredPosition;
            }
        }

        /// <summary>
        /// A slot is busy while it holds any text; Reset empties it, freeing it for GetValidItem.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                return _bInitialize && _xTextMesh.text.Length > 0;
            }
        }

        public TextMeshItem(RectTransform rTransform, XTextMeshUGUI textMesh, Vector2 postion, float speed)
        {
            _bInitialize = true;
            _rTransform = rTransform;
            _xTextMesh = textMesh;
            _targetPostion = postion;
            _speed = speed;
            Reset();
        }

        /// <summary>
        /// Removing before adding keeps a single subscription even if the same handler is passed
        /// twice.
        /// </summary>
        public void AddHideAct(Action hideAct)
        {
            _hideAction -= hideAct;
            _hideAction += hideAct;
        }

        /// <summary>
        /// Index int.MaxValue sorts idle slots after busy ones and keeps UpdateAlpha from hiding an
        /// already idle slot.
        /// </summary>
        public void Reset()
        {
            if (_bInitialize)
            {
                _xTextMesh.EmptyLText();
                _xTextMesh.alpha = 0;
                _targetAlpha = null;
                _targetPostion = null;
                index = int.MaxValue;
            }
        }

        /// <summary>
        /// Expiry is duration seconds after now in unscaled time, e.g. shown at 12 s for 3 s it
        /// starts fading at 15 s. Alpha jumps to 1, so the low-alpha hide test does not fire on new
        /// text.
        /// </summary>
        public void ShowTxt(int mlID,float duration,int index)
        {
            this.index = index;
            _showTime = Mathf.Max(0, Time.unscaledTime + duration);
            _xTextMesh.SetMultipleLText(mlID);
            _xTextMesh.alpha = 1;
            _targetAlpha = null;
        }

        public void SetFlashPostionY(Vector2 postion)
        {
            _targetPostion = postion;
            _rTransform.anchoredPosition = postion;
        }

        public void SetMovePostionY(Vector2 postion)
        {
            _targetPostion = postion;
        }

        public void Update()
        {
            if (_bInitialize)
            {
                UpdateTime();
                UpdateAlpha();
                UpdatePosition();
            }
        }

        private void Hide()
        {
            Reset();
            if (_hideAction != null)
            {
                _hideAction();
            }
        }

        private void UpdateTime()
        {
            // Zeroing _showTime makes expiry fire once; the fade target of 0 then drives
            // UpdateAlpha.
            if (_showTime > 0
                    && _showTime < Time.unscaledTime)
            {
                _showTime = 0;
                _targetAlpha = 0;
            }
        }

        private void UpdateAlpha()
        {
            // A visible slot whose alpha reaches near zero is hidden, which resets it and runs its
            // hide callbacks.
            if (_xTextMesh.alpha < 0.01f
                    && index < int.MaxValue)
            {
                Hide();
                return;
            }

            if (_targetAlpha.HasValue)
            {
                if (Mathf.Abs(_targetAlpha.Value - _xTextMesh.alpha) > 0)
                {
                    // Steps alpha toward the target at one unit per unscaled second, so fading
                    // from 1 takes about a second.
                    _xTextMesh.alpha += ((_targetAlpha - _xTextMesh.alpha) > 0 ? 1 : -1) * Time.unscaledDeltaTime;
                }
            }
        }

        private void UpdatePosition()
        {
            if (_targetPostion.HasValue)
            {
                // Closes speed times delta of the remaining gap each frame: at speed 10 and 0.016
                // s, about 16% per frame.
                _rTransform.anchoredPosition = Vector2.Lerp(_rTransform.anchoredPosition, _targetPostion.Value, _speed * Time.unscaledDeltaTime);
            }
        }
    }

    #region Unity

    private void Awake()
    {
        InitView();
    }

    #endregion Unity

    #region public

    /// <summary>
    /// Drops queued lines and empties every slot; Reset runs no hide callback, so no relayout
    /// follows.
    /// </summary>
    public void Hide()
    {
        _subtitleInfoList.Clear();
        if (_textMeshItemList != null)
        {
            _textMeshItemList.ForEach(item => item.Reset());
        }
    }

    private void Update()
    {
        if (_textMeshItemList != null)
        {
            // Iterates a copy because a slot's hide callback re-sorts _textMeshItemList during the
            // loop.
            new List<TextMeshItem>(_textMeshItemList).ForEach(item => item.Update());
        }
    }

    /// <summary>
    /// Only in play mode and for a known group; each configured line is queued with its show and
    /// hide times.
    /// </summary>
    public void AddSubtitleGroup(int groupId)
    {
        if (Application.isPlaying
            && ConfigManager.SubtitleDatas.HasId(groupId))
        {
            List<JsonConfig.SubtitleItem> subtitles = ConfigManager.SubtitleDatas.GetData(groupId).subtileS;
            subtitles.ForEach(item => AddSubtitle(item.SubtitleLId, item.ShowTime,item.HideTime));
        }
    }

    private void AddSubtitle(int mlID,float startTime,float endTime)
    {
        _subtitleInfoList.Add(new SubtitleInfo() { mlID = mlID,startTime = startTime,endTime=endTime});
    }

    public void UpdateSubtitle(float playTime)
    {
        bool bFlash = false;
        for (int i = 0; i < _subtitleInfoList.Count; i++)
        {
            if (playTime >= _subtitleInfoList[i].startTime)
            {
                // With no free slot the line stays queued for a later call.
                TextMeshItem item = GetValidItem();
                if (item != null)
                {
                    bFlash = true;
                    // Placed before ShowTxt, while the slot is still empty, so GetNewItemPosition
                    // measures only the other busy slots.
                    item.SetFlashPostionY(GetNewItemPosition());
                    item.ShowTxt(_subtitleInfoList[i].mlID, _subtitleInfoList[i].endTime - _subtitleInfoList[i].startTime, _increaseIndex++);
                    _subtitleInfoList.Remove(_subtitleInfoList[i]);
                }
            }
        }

        if (bFlash)
        {
            ResetItemVerticleLayout();
        }
    }

    #endregion

    private void ResetItemVerticleLayout()
    {
        // Oldest first: busy slots get targets upward from ItemStartY, e.g. -480, -430 and -380
        // with a height of 50; idle slots are skipped.
        _textMeshItemList.Sort((a, b) =>
        {
            return a.index.CompareTo(b.index);
        });

        Vector2 startPos = Vector2.up * ItemStartY;
        TextMeshItem item = null;
        for (int i = 0; i < _textMeshItemList.Count; i++)
        {
            item = _textMeshItemList[i];
            if (item.IsUsed)
            {
                item.SetMovePostionY(startPos);
                startPos += Vector2.up * TextMeshHeight;
            }
        }
    }

    private void InitView()
    {
        if (!_bInitialize)
        {
            _bInitialize = true;
            ResetTextMeshList();
        }
    }

    /// <summary>
    /// Wraps each assigned text mesh in a slot whose hide event relays to the layout; unassigned
    /// entries are skipped.
    /// </summary>
    private void ResetTextMeshList()
    {
        XTextMeshUGUI xTextUgui = null;
        for (int i = 0; i < TextMeshList.Count; i++)
        {
            xTextUgui = TextMeshList[i];
            if (xTextUgui)
            {
                var rectTransform = xTextUgui.GetComponent<RectTransform>();
                TextMeshItem item = new TextMeshItem(rectTransform, xTextUgui, Vector2.zero, ItemMoveSpeed);
                item.AddHideAct(OnTxtMeshhItemHide);
                _textMeshItemList.Add(item);
            }
        }
    }

    private void OnTxtMeshhItemHide()
    {
        ResetItemVerticleLayout();
    }

    /// <summary>
    /// One line height above the highest busy slot, never below ItemStartY; slots at -480 and -430
    /// give -380.
    /// </summary>
    private Vector2 GetNewItemPosition()
    {
        Vector2 startPos = Vector2.up * ItemStartY;
        for (int i = 0; i < _textMeshItemList.Count; i++)
        {
            if (_textMeshItemList[i].IsUsed)
            {
                if (_textMeshItemList[i].CurrentPost.y >= startPos.y)
                {
                    startPos = _textMeshItemList[i].CurrentPost + Vector2.up* TextMeshHeight;
                }
            }
        }
        return startPos;
    }

    /// <summary>
    /// First slot with no text, or null when every slot is busy.
    /// </summary>
    private TextMeshItem GetValidItem()
    {
        TextMeshItem targetItem = null;
        for (int i = 0; i < _textMeshItemList.Count; i++)
        {
            if (!_textMeshItemList[i].IsUsed)
            {
                targetItem = _textMeshItemList[i];
                break;
            }
        }
        return targetItem;
    }

}
