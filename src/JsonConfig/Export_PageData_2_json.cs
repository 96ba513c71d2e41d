/*
 * Page configuration is kept in a ScriptableObject dictionary and round-tripped through JSON
 * files. Reading parses a JSON array, clears the dictionary and refills it with PageData keyed by
 * each element's id. Exporting writes the dictionary back as an array in ascending id order. At
 * runtime a page picks its stage prefab from the first branch whose condition groups pass.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;


namespace JsonConfig
{
    [System.Serializable]
    public class PageData : JsonDataItem, IHasId
    {
        public int Id { get; set; }
        public int ChapterId;

        /// <summary>
        /// Both values are derived from Id on every read and are not stored. Name resolves this id
        /// through the multiple-language table.
        /// </summary>
        public int NameLanguageId { get { return XUtil.GetPageNameLanguageId(Id); } }
        public string Name { get { return Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(NameLanguageId); } }
        public string Name_Editor { get { return string.Empty; } }

        [SerializeField]
        public List<BranchStageData> BranchStages = new List<BranchStageData>();
        public string BundleName = string.Empty;
        public string DefStagePrefabName = string.Empty;

        /// <summary>
        /// A value of -1 means there is no separate map id. For example, Id 1005 with IdInMapUI -1
        /// gives 1005, while IdInMapUI 1000 gives 1000.
        /// </summary>
        public int IdInMapUI = -1;
        public int GetPageIdInMap
        {
            get { return (IdInMapUI == -1) ? Id : IdInMapUI; }
        }

        /// <summary>
        /// Branches are checked in list order. A branch with no condition groups always passes, so
        /// it hides every branch after it and the default.
        /// </summary>
        public string GetValidStagePrefabName()
        {
            for (int i = 0; i < BranchStages.Count; i++)
            {
                BranchStageData branch = BranchStages[i];
                if (branch.IsAnyConditionGroupPassed())
                    return branch.StagePrefabName;
            }

            return DefStagePrefabName;
        }
    }

    [System.Serializable]
    public class BranchStageData: JsonDataItem
    {
		public string StagePrefabName = string.Empty;

        [SerializeField]
        public List<GameEventConditionGroup> ConditionGroups = new List<GameEventConditionGroup>();

        /// <summary>
        /// An empty group list counts as unconditional. Otherwise the groups are OR-ed, and
        /// checking stops at the first one that passes.
        /// </summary>
        public bool IsAnyConditionGroupPassed()
        {
            if(ConditionGroups.Count == 0)
                return true;

            for(int i = 0; i < ConditionGroups.Count; i++)
            {
                if(ConditionGroups[i].Check())
                    return true;
            }

            return false;
        }

    }
}

[CreateAssetMenu(menuName = "ScriptObject/PageRepo")]
public class PageRepoObj : ScriptableObject
{
    [SerializeField]
    public PageDataDict DataDict = new PageDataDict();
    [System.Serializable]
    public class PageDataDict : SerializableMap<int, JsonConfig.PageData> { }

    public string PageConfigFilePath
    {
        get { return (Application.dataPath + "/Res/Json/PageData_Editor.json"); }
    }

    public string InGamePageConfigFilePath
    {
        get { return (Application.dataPath + "/Res/Json/PageData.json"); }
    }

    /// <summary>
    /// When the file is missing, this logs an error and writes an empty JSON array, so the
    /// following read gives zero items instead of failing. StreamWriter needs the directory to
    /// already exist.
    /// </summary>
    public void MakeSureJsonFile(string path)
    {
        if (File.Exists(path))
            return;

        
        Debug.LogError("File: " + path + " dosn't exist!");   


        StringBuilder emptySb = new StringBuilder();
        JsonWriter jEmpty = new JsonWriter(emptySb);
        jEmpty.PrettyPrint = true;
        jEmpty.WriteArrayStart();
        jEmpty.WriteArrayEnd();
        
        StreamWriter emptyWriter = new StreamWriter(path);
        emptyWriter.Write(emptySb);
        emptyWriter.Flush();
        emptyWriter.Close();
    }

    public void ReadFromJsonFile(string path)
    {
        MakeSureJsonFile(path);
        JsonData jData = ReadJsonDataFromFile(path);
        ProcessJsonData<SkillData>(jData);
    }

    public void Clear()
    {
        DataDict.Clear();
    }

    /// <summary>
    /// AsDictionary is a SortedDictionary, so entries are written in ascending key order. Each item
    /// writes itself with its dictionary key, and the target file is overwritten.
    /// </summary>
    public void ExportToJsonFile(string path)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter w = new JsonWriter(sb);
        w.PrettyPrint = true;
        w.WriteArrayStart();

        SortedDictionary<int, JsonConfig.PageData>.Enumerator it = DataDict.AsDictionary.GetEnumerator();
        while (it.MoveNext())
        {
            it.Current.Value.ExportToJsonWriter(w, it.Current.Key);
        }

        w.WriteArrayEnd();

        StreamWriter writer = new StreamWriter(path);
        writer.Write(sb);
        writer.Flush();
        writer.Close();
    }

    public JsonConfig.PageData GetData(int id)
    {
        JsonConfig.PageData val = null;
        if (DataDict.TryGetValue(id, out val))
            return val;

        return null;
    }

    /// <summary>
    /// Probes upward one id at a time. For example, with ids 10 and 11 taken, an input of 10
    /// returns 12, while a free id is returned unchanged.
    /// </summary>
    public int GetValidNewId(int expectId)
    {
        while(HasId(expectId))
        {
            ++expectId;
        }

        return expectId;
    }

    public bool AddData(int id, JsonConfig.PageData data)
    {
        if (!HasId(id))
        {
            DataDict.Add(id, data);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Behaves like AddData: it inserts only when the id is free and never replaces an existing
    /// entry.
    /// </summary>
    public bool SetData<T>(int id, JsonConfig.PageData data)
    {
        if (!HasId(id))
        {
            DataDict.Add(id, data);
            return true;
        }

        return false;
    }

    public bool RemoveData(int id)
    {
        return DataDict.Remove(id);
    }

    public bool HasId(int id)
    {
        JsonConfig.PageData val;
        return DataDict.TryGetValue(id, out val);
    }

    /// <summary>
    /// Requires an existing source and a free target, so passing the same id for both returns
    /// false.
    /// </summary>
    public bool CouldChangeId(int originId, int newId)
    {
        if (!HasId(originId))
            return false;

        if (HasId(newId))
            return false;

        return true;
    }

    /// <summary>
    /// Moves the same PageData object to the new key, and the object's own Id property keeps its
    /// old value.
    /// </summary>
    public bool ChangeDataId(int originId, int newId)
    {
        if (CouldChangeId(originId, newId))
        {
            JsonConfig.PageData val = DataDict[originId];
            DataDict.Remove(originId);
            DataDict.Add(newId, val);

            return true;
        }

        return false;
    }

    public void ReadFromJson_Editor()
    {
        ReadFromJsonFile(PageConfigFilePath);
    }

    public void SaveToJson_Editor()
    {
        ExportToJsonFile(PageConfigFilePath);
    }

    public void CoverGameFile_Editor()
    {
        ExportToJsonFile(InGamePageConfigFilePath);
    }

    private JsonData ReadJsonDataFromFile(string _path)
    {
        StreamReader reader = new StreamReader(_path);
        string jsonStr = reader.ReadToEnd();
        reader.Close();

        return JsonMapper.ToObject(jsonStr);
    }

    /// <summary>
    /// The dictionary is cleared first, so a non-array root leaves it empty. Every element needs an
    /// "id" that int.Parse accepts; otherwise an exception stops the load, keeping only the items
    /// read so far.
    /// </summary>
    private void ProcessJsonData<T>(JsonData _data) where T : JsonDataItem
    {
        Clear();

        if (_data.IsArray)
        {
            for (int i = 0; i < _data.Count; ++i)
            {
                JsonData itemData = _data[i];
                // The JSON id becomes both the key and item.Id. Null results from Data2Item are
                // skipped, and for a duplicate id the first item is kept and an error is logged.
                int key = int.Parse(itemData["id"].ToString());

                JsonConfig.PageData item = JsonDataItem.Data2Item<JsonConfig.PageData>(itemData);
                if (item != null)
                {
                    item.Id = key;
                    if(!AddData(key, item))
                        Debug.LogError("Data error: SkillData " + key + " already exist!");
                }
            }
        }
    }
}
