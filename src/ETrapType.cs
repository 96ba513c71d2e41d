/*
 * Trap actions, explicitly numbered 0 (None) through 5 (Transition).
 */
using UnityEngine;

public enum ETrapType
{
    None = 0,
    DoAnimation = 1,
    CauseDamage = 2,
    AttachBuff = 3,
    SwitchOffCollider = 4,
    Transition = 5
}
