/*
 * Shows "Beta " followed by the application version in a HUD text.
 */
using UnityEngine;

public class DemoVersion : HUDBase
{
    public XTextMeshUGUI Version;

    void Start()
    {
        Version.text = "Beta " + Application.version;
    }
}
