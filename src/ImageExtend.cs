/*
 * Extension helpers for UGUI Image. They switch a greyscale material on or off, and load sprites
 * by name through UIManager, keeping the image hidden until the load callback brings a sprite.
 * They also drive alpha or scale from a sine of time.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System;

public static class ImageExtend
{
    public static void Grey(this Image _image, bool valid)
    {
        // A null material makes the Image use its default UI material again.
        if (_image != null)
            _image.material = valid ? UIManager.UIGrayScaleMaterial : null;
    }

    public static void OrderSetSprite(this Image _image, string spriteName,bool autoSize = false)
    {
        // Skips the request when the image is visible and already shows a sprite with this name.
        if (_image.sprite != null && _image.enabled && !string.IsNullOrEmpty(spriteName) && _image.sprite.name.Equals(spriteName))
        {
            return;
        }
        // The image is hidden before the request so the old sprite does not show meanwhile; an
        // empty name leaves it hidden.
        _image.enabled = false;
        if (string.IsNullOrEmpty(spriteName))
        {
            return;
        }
        Singleton<UIManager>.Instance.OrderLoadIcon(spriteName, delegate (string name, Sprite aSprite)
        {
            // A failed load leaves the image disabled.
            if (aSprite)
            {
                _image.enabled = true;
                _image.sprite = aSprite;
                if (autoSize)
                {
                    _image.SetNativeSize();
                }
            }
        });
    }

    public static void OrderSetImage(this Image _image, string spriteName, bool autoSize = false)
    {
        if (_image.sprite != null && _image.enabled && !string.IsNullOrEmpty(spriteName) && _image.sprite.name.Equals(spriteName))
        {
            return;
        }
        _image.enabled = false;
        if (string.IsNullOrEmpty(spriteName))
        {
            return;
        }
        // Same flow as OrderSetSprite, but requested through OrderLoadImage.
        Singleton<UIManager>.Instance.OrderLoadImage(spriteName, delegate (string name, Sprite aSprite)
        {
            if (aSprite)
            {
                _image.enabled = true;
                _image.sprite = aSprite;
                if (autoSize)
                {
                    _image.SetNativeSize();
                }
            }
        });
    }

    public static void ColorAlphaSin(this Image _image, float t, float minAlpha = 0, float maxAlpha = 1)
    {
        // The sine completes one period per unit of t, so t 0.25 is its peak and t 0.75 its
        // trough; XMath.Rescale maps that -1..1 value into the alpha range.
        var alpha1 = XMath.Rescale(Mathf.Sin(t * Mathf.PI * 2), -1, 1, minAlpha, maxAlpha);
        _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, alpha1);
    }

    public static void ScaleSin(this Image _image, float t, float minScale = 0, float maxScale = 1)
    {
        var _scale = XMath.Rescale(Mathf.Sin(t * Mathf.PI * 2), -1, 1, minScale, maxScale);
        _image.rectTransform.localScale = Vector3.one * _scale;
    }

    public static void ColorAlpha(this Image img, float newAlpha)
    {
        img.color = new Color(img.color.r, img.color.g, img.color.b, newAlpha);
    }
}
