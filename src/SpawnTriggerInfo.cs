/// <summary>
/// A JsonDataItem carrying a single SpawnTriggerName string.
/// </summary>
public class SpawnTriggerInfo : JsonDataItem
{
    public string SpawnTriggerName = string.Empty;
}
