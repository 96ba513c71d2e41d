/*
 * Drives a Unity UI bar made of a filled value image, a separate follow image, an optional mark
 * moved along the bar and a flicker effect. Setting CurrentValue clamps it to Capacity and pushes
 * the fill ratio to the value image, the flick image and the mark in one step, while FollowValue
 * only updates its own image. The owner must call Update every frame for flicker to animate, and
 * Update restores LineColor when flicker is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDBar
{
    public Image ValueImage;
    public Image FollowImage;
    public Image MarkImage;  
    public Image FlickImage;
    public Vector3 XRangeOfMark;

    private float _currValue;
    private float _followValue;
    private Color _lineOriginColor;

    public float FlickSpeed = 16f;
    private Color _fickerColor = Color.white;
    public float Capacity;
    public bool Flicker;

    /// <summary>
    /// ValueImage is read for its colour here, so lineImage must be non-null; Capacity and the mark
    /// range are assigned before CurrentValue because its setter clamps against Capacity and
    /// positions the mark.
    /// </summary>
    public HUDBar(Image lineImage, Image followImage, 
        float capacity, float currValue,
        Image markImage = null, Vector3 markRange = new Vector3(), 
        Image flickImage = null)
    {
        ValueImage = lineImage;
        _lineOriginColor = ValueImage.color;
        FollowImage = followImage;
        MarkImage = markImage;
        XRangeOfMark = markRange;
        FlickImage = flickImage;
        Capacity = capacity;

        CurrentValue = currValue;
        FollowValue = currValue;
        Flicker = false;
    }

    public float ValuePercent
    {
        get
        {
            // Float division: a zero Capacity gives Infinity or NaN rather than an exception.
            return CurrentValue / Capacity;
        }
    }

    public float FollowPercent
    {
        get
        {
            return FollowValue / Capacity;
        }
    }


    public float CurrentValue
    {
        get
        {
            return _currValue;
        }
        set
        {
            // Only the upper bound is clamped, so a negative value passes through; with Capacity
            // 100, a value of 130 stores 100 and fills 1.
            _currValue = value > Capacity
                ? Capacity
                : value;
            ValueImage.fillAmount = ValuePercent;
            if (FlickImage)
            {
                FlickImage.fillAmount = ValuePercent;
            }
            
            UpdateMark();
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
            _followValue = value;
            FollowImage.fillAmount = FollowPercent;
        }
    }

    public Color LineColor
    {
        get { return _lineOriginColor; }
        set
        {
            ValueImage.color = value;
            _lineOriginColor = value;
        }
    }

    public void Update()
    {
        if (FlickImage)
        {
            // The sine term maps to 0..1 with a period of 2/FlickSpeed seconds, which is 0.125 s
            // at the default 16; with Flicker off, the flick image goes fully transparent.
            FlickImage.color = XUtil.SetColorAlpha(FlickImage.color, Flicker
                ? (Mathf.Sin(Time.time * Mathf.PI * FlickSpeed) * 0.5f + 0.5f)
                : 0);
        }
        else
        {
            ValueImage.color = Flicker
            ? Color.Lerp(_lineOriginColor, _fickerColor, Mathf.Sin(Time.time * Mathf.PI * FlickSpeed ) * 0.5f + 0.5f)
            : _lineOriginColor;
        }
    }

    private void UpdateMark()
    {
        if (MarkImage)
        {
            // Mathf.Lerp clamps the ratio, so with x = -100, z = 100 and ValuePercent 0.25 the
            // mark sits at -50; its x scale comes from rescaling that position over the x..y
            // range.
            float markPosX = Mathf.Lerp(XRangeOfMark.x, XRangeOfMark.z, ValuePercent);
            float markScaleX = XMath.Rescale(markPosX, XRangeOfMark.x, XRangeOfMark.y, 0, 1);
            MarkImage.transform.localPosition = new Vector3(markPosX, 
                MarkImage.transform.localPosition.y, 
                MarkImage.transform.localPosition.z);
            MarkImage.transform.localScale = new Vector3(markScaleX,
                MarkImage.transform.localScale.y,
                MarkImage.transform.localScale.z);
        }
    }
}
