/*
 * Pause menu entries, explicitly numbered 0 (None) through 8 (Exit).
 */
using UnityEngine;

public enum EPausePreMenuExtends
{
    None = 0,
    Role = 1,
    Story = 2,
    Mission = 3,
    Option = 4,
    Teaching = 5,
    Achievement = 6,
    MonsterGuide = 7,
    Exit = 8
}
