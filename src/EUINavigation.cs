/*
 * UI navigation modes, numbered from None (0) to Automatic (3).
 */
using UnityEngine;

public enum EUINavigation
{
    None,
    Horizontal,
    Vertical,
    Automatic
}
