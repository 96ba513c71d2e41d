/// <summary>
/// Asset bundles named by their member name.
/// </summary>
public enum EAssetType
{
    prefabui
}
