/*
 * UI parameter kinds, numbered from None (0) to InstanceExeDodge (6).
 */
using UnityEngine;

public enum EUIParameterType
{
    None,
    Btn_Disenable,
    SelecteTab,
    MLId,
    ShowArtifact,
    InstanceExeEp,
    InstanceExeDodge
}
