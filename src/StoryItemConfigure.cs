/*
 * Serializable config row describing a story item: icons, tab and order, flags for wear, use and
 * synthesis, three upgrade float parameters, and lists of synthesis rules, buffs and skills.
 */
using System;
using UnityEngine;

[Serializable]
public class StoryItemConfigure : Configure
{
	public Int32 ItemId;
	public String IconName = String.Empty;
	public String IconName_NoBg = String.Empty;
	public Int32 TabId;
	
	public Int32 Order;
	public Int32 TradeEquipmentId;
	public Int32 Protagnist;
	public Int32 saveNewWorld;
	public Int32 Single;

	[Serializable]
	public class SynthesisRuleList : SerializableList<Int32> { }
	public SynthesisRuleList SynthesisRule = new SynthesisRuleList();
	
	/// <summary>
	/// These flags are stored as Int32 rather than bool.
	/// </summary>
	public Int32 CanWear;
	public Int32 CanUse;
	public Int32 CanSynthesis;
	public Int32 SoulWhenUse;
	
	public float UpgradeBase;
	public float UpgradeLinear;
	public float UpgradePower;
	
	[Serializable]
	public class AddBuffList : SerializableList<Int32> { }
	public AddBuffList AddBuff = new AddBuffList();
	
	[Serializable]
	public class AddBuff_DurationList : SerializableList<Int32> { }
	public AddBuff_DurationList AddBuff_Duration = new AddBuff_DurationList();
	
	[Serializable]
	public class AddBuff_CountList : SerializableList<Int32> { }
	public AddBuff_CountList AddBuff_Count = new AddBuff_CountList();
	
	[Serializable]
	public class AddSkillList : SerializableList<Int32> { }
	public AddSkillList AddSkill = new AddSkillList();
}
