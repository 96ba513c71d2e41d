/*
 * Instance reward names, numbered from None (0) to TimeT (4).
 */
using UnityEngine;

public enum EInstaceRewardName
{
    None,
    Level,
    TimeO,
    TimeS,
    TimeT
}
