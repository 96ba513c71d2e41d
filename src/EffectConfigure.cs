using System;

/// <summary>
/// One effect: its id and the prefab under Prefabs/FX that shows it.
/// </summary>
[Serializable]
public class EffectConfigure : Configure
{
    public int FXId;
    public string PrefabName = string.Empty;
}
