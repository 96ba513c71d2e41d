/*
 * UIBase-derived HUD control whose constructor only chains to the base.
 */
using UnityEngine;

public class KeyHUDCtrl : UIBase
{
    public KeyHUDCtrl() : base()
    {
    }
}
