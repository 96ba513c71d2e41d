/*
 * A single serialized check against save data, with CheckType choosing what is compared. Numeric
 * checks compare a stored value against EventValue using ValueCompareMode. Mission marks compare
 * presence against MissionMarkExist, and the cleared flags are read straight from the game
 * settings. A type with no case fails.
 */
using UnityEngine;

[System.Serializable]
public class GameEventCondition : JsonDataItem
{
	public enum ECheckType
	{
		EventMark,
		MissionMark,
		StoryItemCount,
		World,
		HasArtifact,
		HasClearedLYC,
		HasClearedXHX,
	}

	public ECheckType CheckType;
	public string EventName = string.Empty;
	/// <summary>
	/// Its meaning depends on the type: the value to compare against for numeric checks, or the
	/// mark id for MissionMark.
	/// </summary>
	public int EventValue;
	public ECompMode ValueCompareMode = ECompMode.Equal;

	//missionMark
	public bool MissionMarkExist = true;
	public int StoryItemId;

	public GameEventCondition()
		: base()
	{}

	public bool Check()
	{
		switch (CheckType)
		{
			case ECheckType.EventMark:
				{
					int eventValue = Singleton<SaveDataManager>.Instance.GetEventValue(EventName);
					return XMath.CompareValues(eventValue, EventValue, ValueCompareMode);
				}
			case ECheckType.MissionMark:
				{
					return Singleton<SaveDataManager>.Instance.HasMissionMark(EventValue) == MissionMarkExist;
				}
			case ECheckType.StoryItemCount:
				{
					// Without a current protagonist, the item-count check fails instead of reading
					// through null.
					if(Singleton<SaveDataManager>.Instance.CurrProtagData != null)
					{
						int count = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(StoryItemId);
						return XMath.CompareValues(count, EventValue, ValueCompareMode);
					}
					return false;
				}
			case ECheckType.World:
				{
					return XMath.CompareValues(Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds, EventValue, ValueCompareMode);
				}
			case ECheckType.HasArtifact:
				{
					// True once the protagonist owns at least one artifact.
					return Singleton<SaveDataManager>.Instance.CurrProtagData.Artifacts.Count > 0;
				}
			case ECheckType.HasClearedLYC:
				{
					return Singleton<SaveDataManager>.Instance.GameSettings.HasClearedLYC;
				}
			case ECheckType.HasClearedXHX:
				{
					return Singleton<SaveDataManager>.Instance.GameSettings.HasClearedXHX;
				}
		}
		return false;
	}
}
