/*
 * Gives data classes reflection-based JSON round-tripping through LitJson. Export writes a
 * "className" entry with the runtime type's full name, plus every public field. Data2Item reads
 * that name back, creates the type with Activator, and lets ReadJsonData fill the fields by name.
 * ReadJsonData sends arrays, nested objects and scalars to separate handlers, and IsDataTypesMatch
 * checks each scalar before it is assigned. Clone reuses the same path by writing the object to
 * text and parsing it again.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using LitJson;
using UnityEngine;

[Serializable]
public class JsonDataItem
{
    #region Static

    /// <summary>
    /// Returns null for null or non-object data, an empty className, a name that Type.GetType
    /// cannot resolve, or a type that is not assignable to T. The resolved type needs a
    /// parameterless constructor.
    /// </summary>
    public static T Data2Item<T>(JsonData data) where T : JsonDataItem
    {
        if (data == null || !data.IsObject)
        {
            return null;
        }

        string dataTypeName;
        try
        {
            // LitJson throws when the key is absent, so a missing className is logged and then
            // rethrown rather than turned into null.
            dataTypeName = data["className"].ToString();
        }
        catch (Exception)
        {
            Debug.LogError("className is missing!");
            throw;
        }

        if (dataTypeName.Length == 0) return null;

        var type = Type.GetType(dataTypeName);
        if (type == null || !typeof (T).IsAssignableFrom(type))
            return null;

        var item = (T) Activator.CreateInstance(type);
        item.ReadJsonData(data);

        return item;
    }

    /// <summary>
    /// Compares the JSON token kind with the target field type. Objects and arrays never match,
    /// because ReadJsonData handles them elsewhere. Example: JSON 3 (Int) is accepted for int or
    /// enum fields, but not float; 3.0 (Double) is accepted for float.
    /// </summary>
    public static bool IsDataTypesMatch(JsonData data, Type type)
    {
        switch (data.GetJsonType())
        {
            case JsonType.None:
                return false;
            case JsonType.Object:
                return false;
            case JsonType.Array:
                return false;
            case JsonType.String:
                return type == typeof (string) || type.IsEnum
                       || type == typeof (Vector2) || type == typeof (Vector3);
            case JsonType.Int:
                return type == typeof (int) || type.IsEnum;
            case JsonType.Long:
                return type == typeof (long) || type.IsEnum;
            case JsonType.Double:
                return type == typeof (float)
                       || type == typeof (int)
                       || type == typeof (double);
            case JsonType.Boolean:
                return type == typeof (bool);
        }
        return false;
    }

    #endregion

    /// <summary>
    /// True when the item is not null, which lets conditions test an "as JsonDataItem" result
    /// directly.
    /// </summary>
    public static implicit operator bool(JsonDataItem item)
    {
        return item != null;
    }

    /// <summary>
    /// Uses the overload without an id, so the output starts with className.
    /// </summary>
    public static string ToJsonString(JsonDataItem dataItem)
    {
        var sb = new StringBuilder();
        var jw = new JsonWriter(sb) {PrettyPrint = true};
        dataItem.ExportToJsonWriter(jw);
        return sb.ToString();
    }

    public static T FromJsonString<T>(string jsonString) where T : JsonDataItem
    {
        var data = JsonMapper.ToObject(jsonString);
        return Data2Item<T>(data);
    }

    /// <summary>
    /// This instance wrapper exists so reflection can find it by name and close it over an element
    /// type at runtime.
    /// </summary>
    public T UnStaticData2Item<T>(JsonData data) where T : JsonDataItem
    {
        return Data2Item<T>(data);
    }

    /// <summary>
    /// Each key is routed by its JSON kind. The className key is a string, so it only assigns
    /// something if a public field of that name exists. A top-level array goes to ProcessJsonArray,
    /// which does nothing here.
    /// </summary>
    public void ReadJsonData(JsonData data)
    {
        if (data.IsObject) {
            foreach (string dataKey in data.Keys) {
                var valueData = data[dataKey];
                if (valueData.IsArray) {
                    ProcessJsonArrayByField(dataKey, valueData);
                } else if (valueData.IsObject) {
                    ProcessJsonObjectByField(dataKey, valueData);
                } else {
                    ProcessJsonKV2Field(dataKey, valueData);
                }
            }
        } else if (data.IsArray) {
            ProcessJsonArray(data);
        }
    }

    public virtual void ExportToJsonWriter(JsonWriter writer, int id)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName("id");
        writer.Write(id);
        writer.WritePropertyName("className");
        writer.Write(GetType().FullName);

        // GetFields() with no flags already returns only public fields, static ones included.
        foreach (var fieldInfo in GetType().GetFields()) {
            if (!fieldInfo.IsPrivate)
                WriteOneFieldToStringBuilder(fieldInfo, writer);
        }
        writer.WriteObjectEnd();
    }
    
    public virtual void ExportToJsonWriter(JsonWriter writer)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName("className");
        writer.Write(GetType().FullName);
        
        foreach (var fieldInfo in GetType().GetFields()) {
            if (!fieldInfo.IsPrivate)
                WriteOneFieldToStringBuilder(fieldInfo, writer);
        }
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// Produces a deep copy through JSON text. The new object's type comes from the written
    /// className, the runtime type, and the result is null if that type is not assignable to T.
    /// </summary>
    public T Clone<T>() where T : JsonDataItem, new()
    {
        var sb = new StringBuilder();
        var jw = new JsonWriter(sb) {PrettyPrint = true};
        ExportToJsonWriter(jw);
        var data = JsonMapper.ToObject(sb.ToString());
        var newItem = Data2Item<T>(data);
        return newItem;
    }

    #region Json 2 Item

    /// <summary>
    /// ReadJsonData never calls this. It only accepts array data, and it appends to a public IList
    /// property that already holds an instance. The element type must derive from JsonDataItem or
    /// MakeGenericMethod throws.
    /// </summary>
    protected virtual void ProcessJsonObjectByProperty(string arrayName, JsonData data)
    {
        if (!data.IsArray) {
            return;
        }
        
        foreach (var prop in GetType().GetProperties()) {
            var valueData = prop.GetValue(this, null);
            if (valueData is IList && prop.Name == arrayName) {
                // 处理属性 或者filed是System.Collections.Generic.List<T>类型的 数组
                var list = (IList) valueData;
                if (list.GetType().IsGenericType) {
                    var args = list.GetType().GetGenericArguments();
                    var type = args[0];

                    var method = GetType().GetMethod("UnStaticData2Item").MakeGenericMethod(type);

                    // 依次处理数组中的 对象
                    for (var i = 0; i < data.Count; i++) {
                        var v = method.Invoke(this, new object[] {data[i]});
                        if (v != null)
                            list.Add(v);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The field must already hold a list instance; a null field is not IList and is skipped.
    /// Entries are appended to what the list already contains. Example: [3, 4] into a
    /// List&lt;int&gt; holding 1 gives 1, 3, 4.
    /// </summary>
    protected virtual void ProcessJsonArrayByField(string arrayName, JsonData data)
    {
        foreach (var field in GetType().GetFields()) {
            var valueData = field.GetValue(this);
            if (valueData is IList && field.Name == arrayName) {
                // 处理属性 或者filed是System.Collections.Generic.List<T>类型的 数组
                var list = (IList) valueData;
                if (list.GetType().IsGenericType) {
                    var args = list.GetType().GetGenericArguments();
                    var type = args[0];
                    // Element items are built through Data2Item and null results are dropped. Any
                    // other element is converted from its text, so each one must parse as the
                    // list's element type.
                    if (type.IsSubclassOf(typeof (JsonDataItem))) {
                        var method = GetType().GetMethod("UnStaticData2Item").MakeGenericMethod(type);

                        // 依次处理数组中的 对象
                        for (var i = 0; i < data.Count; i++) {
                            var v = method.Invoke(this, new object[] {data[i]});
                            if (v != null)
                                list.Add(v);
                        }
                    } else {
                        for (var i = 0; i < data.Count; i++) {
                            var valueString = data[i].ToString();
                            list.Add(Convert.ChangeType(valueString, type));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The field must hold a non-null JsonDataItem default, whose runtime type picks the type
    /// argument. The new object replaces that default, and it can be null if the data's className
    /// does not resolve.
    /// </summary>
    protected virtual void ProcessJsonObjectByField(string objectName, JsonData data)
    {
        var field = GetType().GetField(objectName);
        if (field == null) {
            Debug.LogErrorFormat("Reading Json Object {0} failed! No field match the name", objectName);
            return;
        }
        var fieldDefaultData = field.GetValue(this) as JsonDataItem;
        if (fieldDefaultData) {
            var method = GetType().GetMethod("UnStaticData2Item").MakeGenericMethod(fieldDefaultData.GetType());
            var newObject = method.Invoke(this, new object[] {data});
            field.SetValue(this, newObject);
        }
    }

    /// <summary>
    /// The property counterpart of ProcessJsonKV2Field. ReadJsonData does not call it.
    /// </summary>
    protected virtual void ProcessJsonKV2Property(string propName, JsonData valueData)
    {
        var propInfo = GetType().GetProperty(propName);
        if (propInfo == null) {
            return;
        }

        if (!IsDataTypesMatch(valueData, propInfo.PropertyType)) {
            Debug.LogError("Data types are not matching: " + propName + " : " + valueData);
            return;
        }

        if (propInfo.PropertyType.IsEnum) {
            try {
                propInfo.SetValue(this, Enum.Parse(propInfo.PropertyType, valueData.ToString()), null);
            }
            catch {
                Debug.LogError("missing enum: " + valueData);
            }
        } else {
            propInfo.SetValue(this, Convert.ChangeType(valueData.ToString(), propInfo.PropertyType), null);
        }
    }

    /// <summary>
    /// An unknown field name is ignored without a log, unlike a nested object with no matching
    /// field, which logs an error.
    /// </summary>
    protected virtual void ProcessJsonKV2Field(string fieldName, JsonData valueData)
    {
        var fieldInfo = GetType().GetField(fieldName);
        if (fieldInfo != null) {
            if (!IsDataTypesMatch(valueData, fieldInfo.FieldType)) {
                Debug.LogError("Data types are not matching: " + fieldName + " : " + valueData);
                return;
            }

            if (fieldInfo.FieldType.IsEnum) {
                try {
                    // Enum.Parse takes the JSON text, so a name or a numeric value both work. An
                    // unknown name is only logged and the field keeps its value.
                    fieldInfo.SetValue(this, Enum.Parse(fieldInfo.FieldType, valueData.ToString()));
                }
                catch {
                    Debug.LogError("missing enum: " + valueData);
                }
            } else if (fieldInfo.FieldType == typeof (Vector2)) {
                try {
                    fieldInfo.SetValue(this, valueData.ToString().Parse2Vec2());
                }
                catch {
                    Debug.LogError("converting to Vector2 failure -- " + fieldName + " : " + valueData);
                }
            } else if (fieldInfo.FieldType == typeof (Vector3)) {
                try {
                    fieldInfo.SetValue(this, valueData.ToString().Parse2Vec3());
                }
                catch {
                    Debug.LogError("converting to Vector3 failure -- " + fieldName + " : " + valueData);
                }
            } else {
                // Example: JSON 2.5 becomes the text "2.5" and is converted to a float field.
                fieldInfo.SetValue(this, Convert.ChangeType(valueData.ToString(), fieldInfo.FieldType));
            }
        }
    }

    protected virtual void ProcessJsonArray(JsonData data)
    {
    }

    #endregion

    #region Item 2 Json

    /// <summary>
    /// JsonDataItem is checked first so nested items are written as objects. A null string field is
    /// written as an empty string because the field-type test catches it.
    /// </summary>
    protected void WriteOneFieldToStringBuilder(FieldInfo fieldInfo, JsonWriter writer)
    {
        var val = fieldInfo.GetValue(this);
        writer.WritePropertyName(fieldInfo.Name);
        if (val as JsonDataItem) {
            WriteJsonDataItemToStringBuilder(fieldInfo, writer);
        } else if (val is string || fieldInfo.FieldType == typeof (string)) {
            writer.Write(val != null ? (string) val : string.Empty);
        } else if (val is Enum) {
            writer.Write(val.ToString());
        } else if (val is int) {
            writer.Write((int) val);
        } else if (val is long) {
            writer.Write((long) val);
        } else if (val is float) {
            // As a double, so LitJson keeps the decimal point ("2.0") that IsDataTypesMatch reads back as a float.
            writer.Write((double)(float) val);
        } else if (val is double) {
            writer.Write((double) val);
        } else if (val is bool) {
            writer.Write((bool) val);
        } else if (val is IList) {
            WriterListToStringBuilder(val, writer);
        } else if (val is Vector2) {
            var vec2 = (Vector2) val;
            // Vectors are written as "(x, y)" or "(x, y, z)" text, which ProcessJsonKV2Field reads
            // back through Parse2Vec2 and Parse2Vec3.
            writer.Write("(" + vec2.x + ", " + vec2.y + ")");
        } else if (val is Vector3) {
            var vec3 = (Vector3) val;
            writer.Write("(" + vec3.x + ", " + vec3.y + ", " + vec3.z + ")");
        }
    }

    /// <summary>
    /// Neither export method uses this. Unlike the field writer, it writes floats without widening
    /// them.
    /// </summary>
    protected void WriterOnePropertyToStringBuilder(PropertyInfo propInfo, JsonWriter writer)
    {
        var val = propInfo.GetValue(this, null);
        writer.WritePropertyName(propInfo.Name);
        if (val is string) {
            writer.Write((string) val);
        } else if (val is int) {
            writer.Write((int) val);
        } else if (val is long) {
            writer.Write((long) val);
        } else if (val is float) {
            writer.Write((float) val);
        } else if (val is double) {
            writer.Write((double) val);
        } else if (val is bool) {
            writer.Write((bool) val);
        } else if (val is IList) {
            WriterListToStringBuilder(val, writer);
        } else if (val is Vector2)
            writer.Write(val.ToString());
        else if (val is Vector3)
            writer.Write(val.ToString());
    }

    /// <summary>
    /// If the first element is a JsonDataItem, every element is cast to one. Other elements bypass
    /// JsonWriter: their raw text goes to the TextWriter with commas between, and strings are
    /// wrapped in quotes without escaping. Example: List&lt;string&gt; a, b gives ["a","b"]. The
    /// list must be generic, because its first type argument is read.
    /// </summary>
    protected virtual void WriterListToStringBuilder(object list, JsonWriter writer)
    {
        writer.WriteArrayStart();
        var valList = (IList) list;
        if (valList.Count > 0) {
            if (valList[0] is JsonDataItem) {
                for (var j = 0; j < valList.Count; j++) {
                    var dataItem = (JsonDataItem) valList[j];
                    dataItem.ExportToJsonWriter(writer);
                }
            } else {
                for (var j = 0; j < valList.Count; j++) {
                    var one = valList[j];
                    var oneStr = one.ToString();
                    var args = valList.GetType().GetGenericArguments();
                    var type = args[0];
                    if (type == typeof (string)) {
                        oneStr = "\"" + oneStr + "\"";
                    }

                    writer.TextWriter.Write(oneStr);

                    if (j != valList.Count - 1)
                        writer.TextWriter.Write(',');
                }
            }
        }
        writer.WriteArrayEnd();
    }

    /// <summary>
    /// The caller has already checked that the field holds a non-null item.
    /// </summary>
    protected virtual void WriteJsonDataItemToStringBuilder(FieldInfo fieldInfo, JsonWriter writer)
    {
        var dataItem = fieldInfo.GetValue(this) as JsonDataItem;
        dataItem.ExportToJsonWriter(writer);
    }

    #endregion
}
