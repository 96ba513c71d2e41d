/*
 * Difficulty levels; None is -1, so the zero default is Easy.
 */
using UnityEngine;



public enum EDifficultyType
{
    None = -1,
    Easy = 0,
    Normal = 1,
    Difficulty=2
}
