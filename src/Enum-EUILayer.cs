/// <summary>
/// UI layers, text sprite assets and slide directions; each slide direction enum starts at None =
/// 0.
/// </summary>
public enum EUILayer
{
    BackGround,
    HUD,
    FloatingText,
    Menu,
    Window,
    Loading,
    UnhideHUD
}

public enum ETxtSpriteAsset
{
    None,
    Normal,
    Command,
    PlayerCtrl
}

public enum SlideHorizontalDirection
{
    None,
    Left,
    Right
}

public enum SlideVerticalDirection
{
    None,
    Up,
    Down
}
