using System;

/// <summary>
/// One equipment entry, kept under its id; its name and description come from the language data.
/// </summary>
[Serializable]
public class EquipmentConfigure : Configure
{
}
