/*
 * UI element kinds: Menu, Window or HUD, with None (0) as the default.
 */
using UnityEngine;

public enum EUIType
{
    None,
    Menu,
    Window,
    HUD
}
