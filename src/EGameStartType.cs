/*
 * How a game starts: New, Continue, or None (0) by default.
 */
using UnityEngine;

public enum EGameStartType
{
    None,
    New,
    Continue
}
