/*
 * Gamepad axes and buttons listed in two enums, each starting at None = 0.
 */
using UnityEngine;

public enum ERewiredInput
{
    None,
    LA_X,
    LA_Y,
    RA_X,
    RA_Y,
    LT,
    RT,

    A,
    B,
    X,
    Y,
    LShoulder,
    RShoulder,
    Back,
    Start,
    Guide,
    LB,
    RB,
    DPadUp,
    DPadRight,
    DPadDown,
    DPadLeft
}
/// <summary>
/// Each of LA_X, LA_Y, DPad_X, DPad_Y, RA_X, RA_Y, LT and RT is followed directly by its own _P and
/// _N entries.
/// </summary>
public enum EXBoxName
{
    None,
    LA_X,
    LA_X_P,
    LA_X_N,
    LA_Y,
    LA_Y_P,
    LA_Y_N,
    DPad_X,
    DPad_X_P,
    DPad_X_N,
    DPad_Y,
    DPad_Y_P,
    DPad_Y_N,
    RA_X,
    RA_X_P,
    RA_X_N,
    RA_Y,
    RA_Y_P,
    RA_Y_N,
    LT,
    LT_P,
    LT_N,
    RT,
    RT_P,
    RT_N,
    Button,
    A,
    B,
    X,
    Y,
    LB,
    RB,
    Start,
    Back,
    TouchPad,
    LA_Press,
    RA_Press
}
