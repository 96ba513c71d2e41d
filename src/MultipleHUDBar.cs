/*
 * Renders a capacity that can exceed one bar's worth as stacked bars. Every CapBase of value is
 * one bar: the back images show the lower bar full, the front images show the partly filled top
 * bar, and sprites cycle through BarMultiple. Refresh feeds base, capacity, current and follow
 * values through setters that clamp at zero and recompute the fills, lock, sprites and mark.
 * Update must run every frame to drive the recover overlay and the low-value flicker;
 * RefreshRecover configures the recover pulse, and StartRecover gives it an amount to show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspector-serialized images and settings handed to the MultipleHUDBar constructor; BarRecover,
/// BarRecoverFront and BarMark must be set, because the constructor reads their transforms without
/// a null check.
/// </summary>
[Serializable]
public class MLHUDBarInfo
{
    public List<Sprite> BarMultiple;
    public Image BarLock;
    public Image BarFollow;
    public Image BarLine;
    public Image BarRecover;
    public Image BarFlick;
    public Image BarFollowFront;
    public Image BarLineFront;
    public Image BarRecoverFront;
    public Image BarMark;
    public Vector3 BarMarkRangeX;
    public float FlickPercent;
    public float FlickSpeed = 1f;
}

public class MultipleHUDBar
{
    public List<Sprite> _multipleBars = new List<Sprite>();
    private Image _barLock;
    private Image _barFollow;
    private Image _barLine;
    private Image _barRecover;
    private Image _barFlick;

    private Image _barFollowFront;
    private Image _barLineFront;
    private Image _barRecoverFront;
    private RectTransform _rtransformBarRecover;
    private RectTransform _rtransformBarRecoverFront;
    /// <summary>
    /// Width of the recover image captured at construction, used to offset both recover overlays.
    /// </summary>
    private float _recoverWidth;

    private Image _barMark;
    private Transform _transformBarMark;
    private Vector3 _barMarkRangeX = Vector3.zero;
    private float _FlickPercent;
    public float _FlickSpeed;

    private Color _lineOriginColor;

    private float _capBase;
    private float _capacity;
    private float _currentValue;
    public float _followValue;
    private int _barNumber;

    private float RecoverDuration;
    private float LoopTime;
    private float Frequency;
    private float RecoverDelta;
    private float _recoverNumberSum;

    private Color _fickerColor = Color.white;
    private Vector2 _direction = Vector2.right;

    public MultipleHUDBar(MLHUDBarInfo barInfo)
    {
        _multipleBars = barInfo.BarMultiple;

        _barLock = barInfo.BarLock;
        _barFollow = barInfo.BarFollow;
        _barLine = barInfo.BarLine;
        if (_barLine)
        {
            _lineOriginColor = _barLine.color;
        }
        _barRecover = barInfo.BarRecover;
        _barFlick = barInfo.BarFlick;
        _rtransformBarRecover = barInfo.BarRecover.rectTransform;
        _recoverWidth = barInfo.BarRecover.rectTransform.sizeDelta.x;

        _barFollowFront = barInfo.BarFollowFront;
        _barLineFront = barInfo.BarLineFront;
        _barRecoverFront = barInfo.BarRecoverFront;
        _rtransformBarRecoverFront = barInfo.BarRecoverFront.rectTransform;

        _barMark = barInfo.BarMark;
        _transformBarMark = barInfo.BarMark.transform;
        _barMarkRangeX = barInfo.BarMarkRangeX;


        _FlickPercent = barInfo.FlickPercent;
        _FlickSpeed = barInfo.FlickSpeed;
    }

    /// <summary>
    /// CapBase goes first because its setter reruns the current and follow updates against the new
    /// base before the new values arrive.
    /// </summary>
    public void Refresh(float capBase, float capacity, float currentValue, float followValue)
    {
        CapBase = capBase;
        Capacity = capacity;
        CurrentValue = currentValue;
        FollowValue = followValue;
    }

    public void RefreshRecover(Vector2 direction, float duration, float roundTime)
    {
        _direction = direction;
        RecoverDuration = duration;
        LoopTime = roundTime;
        // Frequency is pulse cycles per second, so a roundTime of 0.5 gives 2, and a non-positive
        // roundTime falls back to 30; StopRecover then clears any overlay already running.
        Frequency = roundTime > 0 ? 1f / roundTime : 30f;
        StopRecover();
    }

    private Sprite GetSprite(int index)
    {
        if (_multipleBars.Count == 0)
        {
            return null;
        }
        // Sprites are picked 1-based and cycle: with 3 sprites, index 1 gives element 0, index 3
        // gives element 2, and index 4 wraps to element 0.
        var tempIndex = index % _multipleBars.Count;
        return _multipleBars[tempIndex == 0 ? _multipleBars.Count - 1 : tempIndex - 1];
    }

    public float ValuePercentLine
    {
        get
        {
            return BarNumber > 1
                ? 1
                : (CurrentValue / CapBase);
        }
    }

    public float ValuePercentLineFront
    {
        get
        {
            // Example: CapBase 100 and CurrentValue 250 give BarNumber 3, a back line of 1 and a
            // front of 1 - 3 + 2.5 = 0.5; on a single bar the front is empty.
            return BarNumber == 1 ? 0 : 1 - BarNumber + CurrentValue / CapBase;
        }
    }

    public float FollowPercent
    {
        get
        {
            return BarNumber > 1
                ? 1
                : (FollowValue / CapBase);
        }
    }

    public float FollowPercentFront
    {
        get
        {
            return BarNumber == 1 ? 0 : 1 - BarNumber + FollowValue / CapBase;
        }
    }

    private bool _IsFlicker
    {
        get
        {
            // With FlickPercent below 1, flicker only starts on the last bar, because the back
            // line reads 1 whenever more than one bar is filled.
            return ValuePercentLine <= _FlickPercent;
        }
    }

    public Color LineColor
    {
        get { return _lineOriginColor; }
        set
        {
            _barLine.color = value;
            _lineOriginColor = value;
        }
    }

    public float CapBase
    {
        get
        {
            return _capBase;
        }
        set
        {
            // Each setter skips work when the incoming value equals the stored one, and clamps
            // negatives to 0.
            if (value != _capBase)
            {
                _capBase = Mathf.Max(0f, value);
                UpdateCapacity();
                UpdateCurrentValue();
                UpdateFollowValue();
            }
            
        }
    }

    public float Capacity
    {
        get
        {
            return _capacity ;
        }
        set
        {
            if (value != _capacity)
            {
                _capacity = Mathf.Max(0f, value);
                UpdateCapacity();
            }
        }
    }

    public float CurrentValue
    {
        get
        {
            return _currentValue;
        }
        set
        {
            if (value != _currentValue)
            {
                _currentValue = Mathf.Max(0f, value);
                UpdateCurrentValue();
            }
        }
    }

    public float FollowValue
    {
        get
        {
            return _followValue;
        }
        set
        {
            if (value != _followValue)
            {
                _followValue = Mathf.Max(0, value);
                UpdateFollowValue();
            }
        }
    }

    public int BarNumber
    {
        get
        {
            return _barNumber;
        }
        set
        {
            if (value != _barNumber)
            {
                // The back line uses the sprite one step below the top bar, never below 1; the
                // front sprite only changes when there is more than one bar.
                _barNumber = Mathf.Max(1, value); 
                if (_barLine)
                {
                    _barLine.sprite = GetSprite(Mathf.Max(1, _barNumber - 1));
                }
                if (_barLineFront && _barNumber > 1)
                {
                    _barLineFront.sprite = GetSprite(_barNumber);
                }
            }
        }
    }
    
    public void StartRecover(float recoverNumber)
    {
        // Clears the previous amount and fills first; the new amount shows from the next Update.
        StopRecover();
        _recoverNumberSum = recoverNumber;
    }

    private void StopRecover()
    {
        RecoverDelta = 0f;
        _recoverNumberSum = 0f;

        if (_barRecoverFront)
        {
            _barRecoverFront.fillAmount = 0;
        }

        if (_barRecover && _barRecover.fillAmount > 0)
        {
            _barRecover.fillAmount = 0f;   
        }
    }

    private void UpdateRecover()
    {
        if (_recoverNumberSum > 0)
        {
            UpdateRecoverValue();
            UpdateRecoverPosition();
            UpdateRecoverEffect();
        }
    }

    private void UpdateRecoverEffect()
    {
        // Example: Frequency 2 and RecoverDuration 3 end the effect after about 1.5 s; the fills
        // are then 0, so the alpha pulses below are skipped.
        RecoverDelta += Time.deltaTime * Frequency;
        if (RecoverDelta > RecoverDuration)
        {
            StopRecover();
        }

        if (_barRecoverFront && _barRecoverFront.fillAmount > 0)
        {
            _barRecoverFront.ColorAlphaSin(XMath.RepeatScalar(RecoverDelta, 0f, 1f), 0f, 0.8f);
        }

        if (_barRecover && _barRecover.fillAmount > 0)
        {
            _barRecover.ColorAlphaSin(XMath.RepeatScalar(RecoverDelta, 0f, 1f), 0f, 0.8f);
        }
    }

    private void UpdateRecoverPosition()
    {
        if (_barRecoverFront && _barRecoverFront.fillAmount > 0)
        {
            // Offsets each overlay along _direction by the unfilled share of the bar width, so a
            // width of 200 and a fill of 0.75 give 50 units.
            _rtransformBarRecoverFront.anchoredPosition = (_direction * _recoverWidth * (1f -  ValuePercentLineFront));
        }

        if (_barRecover && _barRecover.fillAmount > 0)
        {
            _rtransformBarRecover.anchoredPosition = (_direction * _recoverWidth * (1f - ValuePercentLine));
        }
    }

    private void UpdateRecoverValue()
    {
        float barRecoverFrontValue = 0;
        // The recover amount first covers the top bar's existing value, and the rest goes to the
        // back bar, capped at its value. Example: with CapBase 100, CurrentValue 250 and a recover
        // of 80, the front gets min(80, 50) = 50 for a fill of 0.5, and the back gets min(30, 100)
        // = 30 for 0.3.
        if (ValuePercentLineFront > 0)
        {
            float lineFrontValue = ValuePercentLineFront * CapBase;
            barRecoverFrontValue = Mathf.Min(_recoverNumberSum, lineFrontValue);
        }

        if (_barRecoverFront)
        {
            _barRecoverFront.fillAmount = barRecoverFrontValue / CapBase;
        }

        float barRecoverValue = Mathf.Max(0, _recoverNumberSum - barRecoverFrontValue);
        var lineValue = ValuePercentLine * CapBase;
        barRecoverValue = Mathf.Min(barRecoverValue, lineValue);

        if (_barRecover)
        {
            _barRecover.fillAmount = barRecoverValue / CapBase;   
        }
    }

    public void Update()
    {
        UpdateRecover();
        UpdateFlick();
    }

    private void UpdateFlick()
    {
        if (_barFlick)
        {
            // The flick image alpha uses _FlickSpeed; without a flick image, the line colour
            // pulses toward white at a fixed speed of 16.
            _barFlick.color = XUtil.SetColorAlpha(_barFlick.color, _IsFlicker
                ? (Mathf.Sin(Time.time * Mathf.PI * _FlickSpeed) * 0.5f + 0.5f)
                : 0);
        }
        else if(_barLine)
        {
            _barLine.color = _IsFlicker
                ? Color.Lerp(_lineOriginColor, _fickerColor, Mathf.Sin(Time.time * Mathf.PI * 16f) * 0.5f + 0.5f)
                : _lineOriginColor;
        
        }        
    }
    
    private void UpdateCapacity()
    {
        if (_barLock)
        {
            // The locked share is the part of a base bar above Capacity, so CapBase 100 and
            // Capacity 70 give 0.3.
            _barLock.fillAmount = Mathf.Max(0f, CapBase - Capacity) / CapBase;    
        }        
    }

    private void UpdateCurrentValue()
    {
        // CeilToInt makes an exactly full bar count once: 200 over 100 gives 2, while 201 gives 3.
        BarNumber = Mathf.CeilToInt(CurrentValue / CapBase);
        if (_barLine)
        {
            _barLine.fillAmount = ValuePercentLine;
        }
        if (_barLineFront)
        {
            _barLineFront.fillAmount = ValuePercentLineFront;
        }       
        UpdateMark();
    }

    private void UpdateFollowValue()
    {
        if (_barFollow)
        {
            _barFollow.fillAmount = FollowPercent;
        }
        if (_barFollowFront)
        {
            _barFollowFront.fillAmount = FollowPercentFront;
        }        
    }

    private void UpdateMark()
    {
        if (_transformBarMark)
        {
            // The mark follows the top bar's fill when bars are stacked, and otherwise the single
            // line's fill.
            var valuePercent = BarNumber > 1 ? ValuePercentLineFront : ValuePercentLine;
            float markPosX = Mathf.Lerp(_barMarkRangeX.x, _barMarkRangeX.z, valuePercent);
            float markScaleX = XMath.Rescale(markPosX, _barMarkRangeX.x, _barMarkRangeX.y, 0, 1);
            _transformBarMark.localPosition = new Vector3(markPosX,
                _transformBarMark.localPosition.y,
                _transformBarMark.localPosition.z);
            _transformBarMark.localScale = new Vector3(markScaleX,
                _transformBarMark.localScale.y,
                _transformBarMark.localScale.z);
        }
    }

}
