/// <summary>
/// Language text ids named for their use.
/// </summary>
public static class XTextEnum
{
    /// <summary>
    /// The key-setting prompt; its {0} is the command being bound.
    /// </summary>
    public const int XUI_BCN_OPERABTN_SET_TIP_FORMAT = 1440;
}
