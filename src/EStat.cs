/*
 * Statistic ids, explicitly numbered 2 through 14; no member is 0, so a default value names none.
 */
using UnityEngine;

public enum EStat
{
    NumEvades = 2,
    NumEvadeStrikes = 3,
    NumBlocks = 4,
    NumBlockBullets = 5,
    NumDeathes = 6,
    NumHealCount = 7,
    NumHealAmount = 8,
    NumExSupplies = 9,
    NumTotalDamage = 10,
    NumTotalSouls = 11,
    NumTotalDispels = 12, //驱散
    NumSlaughterAttacks = 13,
    NumFatalAttacks = 14
}
