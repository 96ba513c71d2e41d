/*
 * Triggers tied to a bullet's carrier; None (0) is the default.
 */
using UnityEngine;

public enum EBulletCarriorTrigger
{
    None,
    CarriorEvent,
    CarriorHit
}
