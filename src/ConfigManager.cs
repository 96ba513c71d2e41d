/*
 * Loads every asset of the "configs" asset bundle and sorts it into two tables: config objects
 * keyed by their runtime type, and everything else keyed by asset name. Once sorted, the named
 * text assets feed the static JSON repositories, and IsReady turns true only after all five are
 * built. The static shortcut properties and the GetConfig overloads all read the type table and
 * return null when a type is missing, so reads made before loading finishes see null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Editor_DecisionTree;

public class ConfigManager : AbsSingleton<ConfigManager>
{
	#region CONSTS

	private const string assetBundleName = "configs"; 

	#endregion

	#region INSTANCE

	private bool _isReady = false;
	/// <summary>
	/// Holds at most one config object per concrete type; a second asset of an already stored type
	/// falls through to the name table instead.
	/// </summary>
	private Dictionary<Type, IConfigureObj> _configs 
		= new Dictionary<Type, IConfigureObj>();
	
	private Dictionary<string, UnityEngine.Object> _jsonTextAsset
		= new Dictionary<string, UnityEngine.Object>();

	#endregion

	#region INTERFACE

	public static EffectConfigureObj FxConfigs
		=> AbsSingleton<ConfigManager>.Instance.GetConfig<EffectConfigureObj>();
	public static EquipmentConfigureObj EquipConfigs
		=> AbsSingleton<ConfigManager>.Instance.GetConfig<EquipmentConfigureObj>();
	public static StoryItemConfigureObj ItemConfigs
		=> AbsSingleton<ConfigManager>.Instance.GetConfig <StoryItemConfigureObj>();
	public static MonsterConfigureObj MonsterConfigs
		=> AbsSingleton<ConfigManager>.Instance.GetConfig <MonsterConfigureObj>();
	public static ProtagonistConfigureObj ProtagConfigs
		=> AbsSingleton<ConfigManager>.Instance.GetConfig<ProtagonistConfigureObj>();
	public static ArtifactDataRepository ArtifactConfigs
		=> AbsSingleton<ConfigManager>.Instance.GetConfig<ArtifactDataRepository>();
	public static TutorialsConfigureObj TutorialsConfigs
		=> AbsSingleton<ConfigManager>.Instance.GetConfig<TutorialsConfigureObj>();
	public static InstanceLevelConfigureObj InstanceConfigs
		=> AbsSingleton<ConfigManager>.Instance.GetConfig<InstanceLevelConfigureObj>();
	public static CombatCapabilityConfigureObj CombatCapConfigs
		=> AbsSingleton<ConfigManager>.Instance.GetConfig<CombatCapabilityConfigureObj>();
	
	public bool IsReady => _isReady;
	
	public static JsonDataRepository<SkillData> SkillDatas { get; private set; }
	public static JsonDataRepository<BuffData> BuffDatas { get; private set; }
	public static JsonDataRepository<JsonConfig.PageData> PageDatas { get; private set; }
	public static JsonDataRepository<Editor_DecisionTree.DecisionTreeData> DTDatas { get;
		private set; }
	
	public static JsonDataRepository<JsonConfig.SubtitleGroupData> SubtitleDatas { get;
		private set; }
	#endregion

	#region CORE

	protected override void OnInitExecute()
	{
		SimpleABManager.Instance.OrderAllAssets(assetBundleName, (abConfigS) =>
		{
			for (int i = 0; i < abConfigS.Length; ++i)
			{
				// Unity's overloaded null test skips both missing entries and destroyed objects.
				if (!abConfigS[i])
					continue;
				var asset = (UnityEngine.Object)abConfigS[i];
				// P.S Json文件已经吸入到Unity editor，所以不能直接作为IConfigureObj进行访问
				if (asset is IConfigureObj && !_configs.ContainsKey(asset.GetType()))
				{
					this._configs.Add(asset.GetType(), (IConfigureObj) asset);
				}
				else
				{   //只能是Json
					// Dictionary.Add throws if the name is already present, which ends this
					// callback before IsReady is set.
					this._jsonTextAsset.Add(asset.name, asset);
				}
			}
			
			//读取完毕所有配置后可以开始初始化其他
			SkillDatas = new JsonDataRepository<SkillData>();
			// Each repository is filled from the text asset of the given name; GetAsset hands over
			// null when that name was not in the bundle.
			SkillDatas.ReadFromJsonStrInGame(GetAsset<TextAsset>("SkillData"));
			
			BuffDatas = new JsonDataRepository<BuffData>();
			BuffDatas.ReadFromJsonStrInGame(GetAsset<TextAsset>("BuffData"));
			
			PageDatas = new JsonDataRepository<JsonConfig.PageData>();
			PageDatas.ReadFromJsonStrInGame(GetAsset<TextAsset>("PageData"));
			
			DTDatas = new JsonDataRepository<DecisionTreeData>();
			DTDatas.ReadFromJsonStrInGame(GetAsset<TextAsset>("DTData"));
			
			SubtitleDatas = new JsonDataRepository<JsonConfig.SubtitleGroupData>();
			SubtitleDatas.ReadFromJsonStrInGame(GetAsset<TextAsset>("SubtitleData"));
			
			_isReady = true;
		});
	}

	public void Init() //目前啥也不进行
	{
	}

	#endregion

	#region INNER_METHODS

	/// <summary>
	/// Looks only in the name table; a stored asset of another type also yields null through the as
	/// cast.
	/// </summary>
	private T GetAsset<T>(string fileName) where T : UnityEngine.Object
	{
		if (_jsonTextAsset.TryGetValue(fileName, out var result))
			return result as T;
		return null;
	}

	/// <summary>
	/// 通过键值获取对应configure的数据
	/// </summary>
	public V GetConfig<T, V>(int id) 
		where T : IConfigureObj 
		where V : Configure
	{
		Configure result;
		// The lookup uses the exact type T, so a config object is found only when T matches its
		// runtime type; the selected entry is then cast to V, giving null if it is of another
		// type.
		if (this._configs.TryGetValue(typeof(T), out IConfigureObj configureObj))
		{
			result = configureObj.Select(id);
			return result as V;
		}

		return null;
	}

	public T GetConfig<T>() where T : class, IConfigureObj
	{
		if (this._configs.TryGetValue(typeof(T), out IConfigureObj result))
			return result as T;
		return null;
	}
	
	/// <summary>
	/// Returns null when no MissionConfigureObj was loaded or when Select's result for id is not a
	/// MissionConfigure.
	/// </summary>
	public MissionConfigure GetMissionConfig(int id)
	{
		var content = GetConfig<MissionConfigureObj, MissionConfigure>(id);
		return content;
	}

	public InstanceLevelConfigure GetInstanceLevelConfig(int id)
	{
		var content = GetConfig<InstanceLevelConfigureObj, InstanceLevelConfigure>(id);
		return content;
	}

	public ShopItemConfigure GetShopConfig(int id)
	{
		var content = GetConfig<ShopItemConfigureObj, ShopItemConfigure>(id);
		return content;
	}
	#endregion
}
