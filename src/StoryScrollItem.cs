/*
 * Shows a single story notice at full opacity for a delay, then fades it out while it eases toward
 * a target position. Show resets the timers and texts, SetLerpPoints sets where the item should
 * drift, and Update fades and moves it. The item counts as Valid only while its CanvasGroup alpha
 * is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryScrollItem : MonoBehaviour
{
    bool _bInitialize;

    Image _imgIcon;
    XTextMeshUGUI _txtName;
    XTextMeshUGUI _txtPre;
    CanvasGroup _canvasGroup;
    StoryItem _storyItem;
    float _delayFadeTime;
    float _fadeDuration;
    Vector3? _lerpPosition = null;
    float _lerpSpeed;

    bool _alphaFading = false;
    float _showTime;

    public bool Valid
    {
        get { return _canvasGroup && _canvasGroup.alpha > 0; }
    }

    private void Awake()
    {
        InitView();
    }

    void InitView()
    {
        if (!_bInitialize)
        {
            _bInitialize = true;
            _canvasGroup = GetComponent<CanvasGroup>();
            _imgIcon = transform.FindComponentAtPath<Image>("Icon");
            _txtPre = transform.FindComponentAtPath<XTextMeshUGUI>("Pre");
            _txtName = transform.FindComponentAtPath<XTextMeshUGUI>("Name");
            Hide();
        }
    }

    internal void Hide()
    {
        InitView();
        _canvasGroup.alpha = 0;
        _alphaFading = false;
    }

    public void Show(Vector3 position, StoryItem item, int count, float delay, float duration)
    {
        InitView();
        transform.position = position;
        _storyItem = item;
        _delayFadeTime = delay;
        _fadeDuration = duration;
        _showTime = Time.realtimeSinceStartup;
        _canvasGroup.alpha = 1;
        _alphaFading = false;
        RefreshTxt(item, count);
    }

    public void SetLerpPoints(Vector3? lerpPos, float lerpSpeed)
    {
        _lerpPosition = lerpPos;
        _lerpSpeed = lerpSpeed;
    }

    private void RefreshTxt(StoryItem item, int count)
    {
        _imgIcon.OrderSetSprite(item.ConfigData.IconName);
        // A count of zero or more selects one pair of text ids and a negative count the other; the
        // name text gets the item's name id and the absolute count.
        _txtPre.SetMultipleLText(count >= 0 ? 1280 : 1245);
        _txtName.SetMultipleLText(count >= 0 ? 1221 : 1606, MultipleLanguageParam.GetParame(item.NameId, ELanguageParamType.languageId, Mathf.Abs(count), ELanguageParamType.Number));
        if (count > 0)
        {
            // Only a positive count is gray; zero falls to the yellow branch while still using the
            // nonnegative text ids.
            _txtPre.color = StaticColor.CustomGray;
        }
        else
        {
            _txtPre.color = StaticColor.CustomYellow2;
        }
    }

    private void Update()
    {
        if (!_bInitialize)
        {
            return;
        }

        // The delay is measured in unscaled real time, while the fade and movement below use
        // scaled deltaTime.
        if (!_alphaFading && Time.realtimeSinceStartup - _showTime > _delayFadeTime)
        {
            _alphaFading = true;
        }

        if (_lerpPosition.HasValue)
        {
            // Moves a fixed fraction of the remaining distance each frame, so the item slows as it
            // nears the target.
            transform.position = Vector3.Lerp(transform.position, _lerpPosition.Value, _lerpSpeed * Time.deltaTime);

        }

        if (_alphaFading && _canvasGroup.alpha > 0)
        {
            // Each frame subtracts deltaTime over duration, so with a duration of 1 the alpha goes
            // from 1 to 0 in about one second of scaled time.
            _canvasGroup.alpha -= Time.deltaTime / _fadeDuration;
        }
    }
}
