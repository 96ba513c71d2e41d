/*
 * Video settings entries, from None (0) through Apply (5).
 */
using UnityEngine;

public enum EVideoOption
{
    None,
    Resolution,
    FullScreen,
    VSync,
    VideoMode,
    Apply
}
