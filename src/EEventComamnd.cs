/*
 * A single event command, ChangeInput, pinned to 0, which is also the default value.
 */
using UnityEngine;

public enum EEventComamnd
{
    ChangeInput = 0
}
