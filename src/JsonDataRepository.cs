/*
 * Holds items of one JSON-backed type in a dictionary keyed by integer id, and moves them between
 * that dictionary and JSON arrays. Every load path (file, string or TextAsset) ends in
 * ProcessJsonData, which clears the dictionary before refilling it, so a load replaces the data
 * rather than merging into it. Each array element must carry an id field, which becomes both the
 * dictionary key and the item's Id. ExportToJsonFile writes the dictionary back as an array, and
 * the id helpers let editing code pick free ids and re-key items.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// JsonData加载后会被放在JsonDataRepository中，以供游戏系统或Editor使用
/// 
/// 使用<T>泛型约束，防止被错误的加载其它的Json数据文件
/// 
/// </summary>
//此处可以看到使用了泛型 约束,where T : JsonDataItem 使用了泛型约束,
public class JsonDataRepository<T> where T : JsonDataItem, IHasId
{
    private string _typeName = typeof(T).ToString();

    //基于字典存储json数据，方便根据id索引
    private Dictionary<int, T> _dataDict = new Dictionary<int,T>();
	  //--字典可以理解为C#提供的一个 集合类，用来实现 一组Key —Value 数据的集合，其中Key在字典中是唯一的，是一组唯一标识数据的Value

    //constructor, do nothing here
    public JsonDataRepository() 
    {
    }

    /// <summary>
    /// 确保Path中对应的Json文件存在，不存在则新建一个空数组的默认文件
    /// </summary>
    public void MakeSureJsonFile(string path)
    {
        if (File.Exists(path))
        {
            return;
        }

        //if the file dosn't exist, construct a default one.
        Debug.LogError("File: " + path + " dosn't exist!");
        StringBuilder strBuilder = new StringBuilder();
        JsonWriter jsWriter = new JsonWriter(strBuilder);
        
        jsWriter.PrettyPrint = true;
        jsWriter.WriteArrayStart();  //建立一个[]的数组，将以下的数据封装了起来... 如：[{数据A}，{数据B}] 
        jsWriter.WriteArrayEnd();
        // StreamWriter with only a path creates or overwrites the file. Writing an empty array
        // means the read that follows yields zero items instead of failing on a missing file.
        StreamWriter sw = new StreamWriter(path);
        sw.Write(strBuilder);
        sw.Flush();
        sw.Close();
    }
    public void ReadFromJsonFile(string path) 
    {
        //如果没有所指定的JSON文件，则创建
        MakeSureJsonFile(path);
        JsonData jsdata =  ReadJsonDataFromFile(path);
        ProcessJsonData(jsdata);
		//--总体读取JSON数据，都是生成JsonData，然后进行处理的
    }

    public void ReadFromJsonStrInGame(string text)
    {
        // Malformed text throws here, before ProcessJsonData clears anything, so the old data
        // stays in place.
        JsonData jsdata = JsonMapper.ToObject(text);

        ProcessJsonData(jsdata);
    }

    public void ReadFromJsonStrInGame(TextAsset text)
    {
        this.ReadFromJsonStrInGame(text.text);
    }

    public void Clear()
    {
        _dataDict.Clear();
    }

    /// <summary>
    /// 导出为Json数据文件
    /// </summary>
    public void ExportToJsonFile(string path)
    {
        StringBuilder strBuilder = new StringBuilder();
        JsonWriter jsWriter = new JsonWriter(strBuilder);
        
        //for debug
        jsWriter.PrettyPrint = true;
        jsWriter.WriteArrayStart();  //建立一个[]的数组，将以下的数据封装了起来... 如：[{数据A}，{数据B}] 

        // Items are written in dictionary enumeration order, which .NET does not promise to match
        // insertion or id order. Each item is handed the writer together with its key.
        Dictionary<int, T>.Enumerator dictEnum = _dataDict.GetEnumerator();
        while (dictEnum.MoveNext())
        {
            KeyValuePair<int,T> temp = dictEnum.Current;
            T itemData = (T)temp.Value;
            itemData.ExportToJsonWriter(jsWriter, dictEnum.Current.Key);
            //遍历数据，存储于jasWriter中
        }

        jsWriter.WriteArrayEnd();

        StreamWriter sw = new StreamWriter(path);  //输出流
        sw.Write(strBuilder);
        sw.Flush();
        sw.Close();
    }

    public T GetData(int id)
    {
        T data = null;

        if (_dataDict.TryGetValue(id, out data))
        {
            return data;
        }
        // A missing id yields null rather than throwing, so callers must check the result.
        return null;
    }

    //Jump through IDs which already be used.
    //If id not used, return id; else, return a valid new id
    public int GetValidNewId(int expectId)
    {
        // Probes upward one id at a time. With 5, 6 and 7 taken, asking for 5 returns 8; a free id
        // comes back unchanged.
        while (HasId(expectId))
        {
            ++expectId;
        }

        return expectId;
    }

    public bool AddData(int id, T data)
    {
        if (!HasId(id))
        {
            // A duplicate id is refused with false, so an existing item is never replaced here.
            _dataDict.Add(id, data);
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool SetData(int id, T data)
    {
        if (!HasId(id))
        {
            _dataDict.Add(id, data);
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool RemoveData(int id)
    {
        return _dataDict.Remove(id);
    }
	//建立一堆Get and Set函数方便访问和修改

    public bool HasId(int id)
    {
        T data = null;
        return _dataDict.TryGetValue(id, out data);
    }

    public bool CouldChangeId(int originId, int newId)
    {
        //if origin id not exist
        return HasId(originId) && (!HasId(newId));
    }

    public bool ChangeDataId(int originId, int newId)
    {
        // Needs the old id present and the new one free. The same item object is then re-keyed by
        // removing the old entry and adding it under the new id.
        if (CouldChangeId(originId, newId))
        {
            T data = _dataDict[originId];
            _dataDict.Remove(originId);
            _dataDict.Add(newId, data);
            return true;
        }
        return false;
    }

    public Dictionary<int, T> EditorAPI_GetDataDict()
    {
        // Returns the live dictionary, not a copy, so editor changes to it alter this repository
        // directly.
        return _dataDict;
    }

    //private 
    private JsonData ReadJsonDataFromFile(string _path)
    {
        StreamReader sr = new StreamReader(_path);
        string jsonStr = sr.ReadToEnd();
        sr.Close();
        return JsonMapper.ToObject(jsonStr);
    }

    private void ProcessJsonData(JsonData _data)
    {
        Clear();
        // A root that is not an array leaves the repository empty, because Clear has already run.
        if(_data.IsArray)
        {
            int jsonCount = _data.Count;
            for (int i = 0; i < jsonCount; i++)
            {
                JsonData tempd = _data[i];  
                // The id is read as text and parsed with int.Parse, which throws on a non-integer
                // id and stops the remaining elements from loading.
                int key = int.Parse(tempd["id"].ToString());
                T item = JsonDataItem.Data2Item<T>(tempd);

                if (item == null)
                {
                    // Elements for which Data2Item returns null are skipped, and loading
                    // continues.
                    continue;//出错时继续读取，不终止
                }

                item.Id = key;
                
                // On a duplicate id the first element stays and later ones are only logged.
                if (!AddData(key, item))
                {
                    Debug.LogError("Data error: " + _typeName + " : " + key + " already exist!");
                }
            }
        }
    }
    //构造字典（AddData) 

}
