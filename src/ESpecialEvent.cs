/*
 * Special events, numbered from None (0) to InstanceXHX (4).
 */
using UnityEngine;

public enum ESpecialEvent
{
    None,
    ChangeChapter,
    GameClear,
    InstanceLYC,
    InstanceXHX
}
