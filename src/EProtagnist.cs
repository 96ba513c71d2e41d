/*
 * Protagonist ids: None is 0, and the two characters are 1000 and 2000.
 */
using UnityEngine;

public enum EProtagnist
{
    None = 0,
    LuYunChuan   = 1000,
    XiaHouXue = 2000
}
