// Stand-in for Unity's asset import (Unity engine): builds prefabs, data assets and text assets from the JSON and text files beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads NAME.prefab ({"name","active","tag","layer","components":[{"type","fields"}],"children":[...]}) as an inactive template,
    /// NAME.asset ({"type","fields"}) as a ScriptableObject or any other Object type, and .txt/.json/.bytes/.xml/.csv as TextAsset.
    /// Art with no file is a blank placeholder. Loaded assets are cached per file.
    /// </summary>
    internal static class AssetLoader
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly string[] s_text = { ".txt", ".json", ".bytes", ".xml", ".csv" };
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        private static readonly Dictionary<(Type, string), MemberInfo> s_members = new Dictionary<(Type, string), MemberInfo>();

        private sealed class Context
        {
            public AssetBundle Bundle;
            public GameObject Root;
        }

        internal static void Clear() => s_cache.Clear();

        /// <summary>Drops the cached assets of one folder (a bundle being unloaded).</summary>
        internal static void Forget(string dir)
        {
            foreach (string key in s_cache.Keys.Where(k => k.StartsWith(dir + "/") || k.StartsWith(dir + "|")).ToList())
            {
                s_cache.Remove(key);
            }
        }

        /// <summary>Loads path (relative to dir; in a bundle, a bare name found anywhere in it) as the given type, or null.</summary>
        internal static Object Load(string dir, string path, Type type, AssetBundle bundle)
        {
            string folder = bundle != null ? dir : Path.Combine(dir, Path.GetDirectoryName(path) ?? "");
            string stem = Path.GetFileName(path);
            if (Directory.Exists(folder))
            {
                IEnumerable<string> files = Directory.EnumerateFiles(folder, "*", bundle != null ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                    .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(Path.GetFileName(f), stem, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Object asset = LoadFile(file, bundle);
                    if (type.IsInstanceOfType(asset))
                    {
                        return asset;
                    }
                    if (asset is GameObject go && typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) is Component c)
                    {
                        return c;
                    }
                }
            }
            // Art types (engine-assembly Object types other than GameObject, Component,
            // ScriptableObject, TextAsset and the bundle types) with no matching file come back
            // here as a blank placeholder named after the path's file name, cached per folder,
            // path and type, so repeat loads return the same object; Unity's Resources.Load
            // instead gives null when no asset exists at the path. Types outside that list, and
            // any type from another assembly, still give null.
            return IsArt(type) ? Placeholder(dir, path, type, bundle) : null;
        }

        internal static Object[] LoadAll(string dir, AssetBundle bundle)
        {
            List<Object> assets = new List<Object>();
            foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (LoadFile(file, bundle) is Object asset)
                {
                    assets.Add(asset);
                }
            }
            return assets.ToArray();
        }

        private static bool IsArt(Type t)
            => t.Assembly == typeof(Object).Assembly && !t.IsAbstract && !typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t)
               && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(TextAsset) && t != typeof(AssetBundle) && t != typeof(AssetBundleManifest);

        private static Object Placeholder(string dir, string path, Type type, AssetBundle bundle)
        {
            string key = dir + "|" + path.ToLowerInvariant() + "|" + type.FullName;
            if (s_cache.TryGetValue(key, out Object cached) && cached)
            {
                return cached;
            }
            Object asset = (Object)Serializer.New(type);
            asset.name = Path.GetFileName(path);
            return Keep(key, asset, bundle);
        }

        private static Object Keep(string key, Object asset, AssetBundle bundle)
        {
            asset.m_isAsset = true;
            s_cache[key] = asset;
            bundle?.m_assets.Add(asset);
            return asset;
        }

        private static Object LoadFile(string file, AssetBundle bundle)
        {
            if (s_cache.TryGetValue(file, out Object cached) && cached)
            {
                return cached;
            }
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string stem = Path.GetFileNameWithoutExtension(file);
            if (s_text.Contains(ext))
            {
                return Keep(file, new TextAsset(File.ReadAllBytes(file)) { name = stem }, bundle);
            }
            if (ext != ".prefab" && ext != ".asset")
            {
                return null;
            }
            Context ctx = new Context { Bundle = bundle };
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                return ext == ".prefab" ? BuildPrefab(doc.RootElement, file, ctx) : BuildAsset(doc.RootElement, stem, file, ctx);
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException || e is ArgumentException)
            {
                throw new InvalidDataException(file + ": " + e.Message, e);
            }
        }

        private static Object BuildAsset(JsonElement e, string stem, string file, Context ctx)
        {
            string typeName = e.GetProperty("type").GetString();
            Type type = FindType(typeName);
            if (type == null)
            {
                Debug.LogError(file + ": unknown type " + typeName);
                return null;
            }
            Object asset = (Object)Serializer.New(type);
            asset.name = stem;
            Keep(file, asset, ctx.Bundle);
            if (e.TryGetProperty("fields", out JsonElement fields))
            {
                SetFields(asset, fields, ctx);
            }
            Serializer.Finish(asset);
            return asset;
        }

        private static GameObject BuildPrefab(JsonElement e, string file, Context ctx)
        {
            List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();
            ctx.Root = BuildNode(e, null, pending);
            Keep(file, ctx.Root, ctx.Bundle);
            foreach ((Component c, JsonElement fields) in pending)
            {
                SetFields(c, fields, ctx);
            }
            foreach (Component c in ctx.Root.GetComponentsInChildren<Component>(true))
            {
                c.m_isAsset = c.m_gameObject.m_isAsset = true;
                Serializer.Finish(c);
            }
            return ctx.Root;
        }

        private static GameObject BuildNode(JsonElement e, Transform parent, List<(Component, JsonElement)> pending)
        {
            GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement name) ? name.GetString() : "GameObject", true);
            if (e.TryGetProperty("active", out JsonElement active))
            {
                go.m_activeSelf = active.GetBoolean();
            }
            if (e.TryGetProperty("tag", out JsonElement tag))
            {
                go.tag = tag.GetString();
            }
            if (e.TryGetProperty("layer", out JsonElement layer))
            {
                go.layer = layer.GetInt32();
            }
            if (parent != null)
            {
                go.m_transform.m_parent = parent;
                parent.m_children.Add(go.m_transform);
            }
            if (e.TryGetProperty("components", out JsonElement components))
            {
                List<Type> types = new List<Type>();
                foreach (JsonElement c in components.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    Type type = FindType(typeName);
                    if (type == null)
                    {
                        Debug.LogWarning("The referenced script " + typeName + " on " + go.name + " is missing!");
                        continue;
                    }
                    Component comp = typeof(Transform).IsAssignableFrom(type) ? Engine.ReplaceTransform(go, type) : Engine.CreateComponent(go, type);
                    types.Add(type);
                    if (c.TryGetProperty("fields", out JsonElement fields))
                    {
                        pending.Add((comp, fields));
                    }
                }
                types.ForEach(t => Engine.AddRequired(go, t));
            }
            if (e.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    BuildNode(child, go.m_transform, pending);
                }
            }
            return go;
        }

        private static void SetFields(object target, JsonElement fields, Context ctx)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                switch (Member(target.GetType(), p.Name))
                {
                    case FieldInfo f:
                        f.SetValue(target, Convert(p.Value, f.FieldType, ctx));
                        break;
                    case PropertyInfo property:
                        property.SetValue(target, Convert(p.Value, property.PropertyType, ctx));
                        break;
                    default:
                        Debug.LogWarning("No field " + p.Name + " on " + target.GetType().FullName);
                        break;
                }
            }
        }

        private static MemberInfo Member(Type type, string name)
        {
            if (!s_members.TryGetValue((type, name), out MemberInfo member))
            {
                for (Type t = type; member == null && t != null; t = t.BaseType)
                {
                    PropertyInfo p = t.GetProperty(name, Declared);
                    member = (MemberInfo)t.GetField(name, Declared) ?? (p != null && p.CanWrite ? p : null);
                }
                s_members[(type, name)] = member;
            }
            return member;
        }

        private static object Convert(JsonElement v, Type t, Context ctx)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive)
            {
                object number = t == typeof(float) || t == typeof(double) ? v.GetDouble() : v.GetDecimal();
                return System.Convert.ChangeType(number, t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return Reference(v.GetString(), t, ctx);
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                object[] items = v.EnumerateArray().Select(x => Convert(x, element, ctx)).ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                Array.Copy(items, array, items.Length);
                return t.IsArray ? array : Activator.CreateInstance(t, array);
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object value = Serializer.New(t);
                SetFields(value, v, ctx);
                return value;
            }
            MethodInfo fromInt = t.GetMethod("op_Implicit", new[] { typeof(int) });
            if (fromInt != null && v.ValueKind == JsonValueKind.Number)
            {
                return fromInt.Invoke(null, new object[] { v.GetInt32() });
            }
            throw new FormatException("cannot read " + v.GetRawText() + " as " + t.FullName);
        }

        private static Object Reference(string s, Type t, Context ctx)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            if (s[0] == '#' && ctx.Root != null)
            {
                string path = s.Substring(1), typeName = null;
                int colon = path.IndexOf(':');
                if (colon >= 0)
                {
                    typeName = path.Substring(colon + 1);
                    path = path.Substring(0, colon);
                }
                Transform node = path.Length == 0 ? ctx.Root.m_transform : ctx.Root.m_transform.Find(path);
                if (node != null && typeName == null && !typeof(Component).IsAssignableFrom(t))
                {
                    return node.m_gameObject;
                }
                Type want = typeName == null ? t : FindType(typeName);
                if (node != null && want != null && node.m_gameObject.GetComponent(want) is Component c && t.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            else if (s[0] == '@')
            {
                string path = s.Substring(1);
                Object asset = ctx.Bundle != null ? Load(ctx.Bundle.m_dir, path, t, ctx.Bundle) : null;
                return asset ?? Load(Resources.Root, path, t, null);
            }
            Debug.LogWarning("Unresolved reference " + s + " for a " + t.Name);
            return null;
        }

        /// <summary>Finds a type by full name (or, failing that, by short name among Object types) in every loaded assembly.</summary>
        internal static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out Type found))
            {
                return found;
            }
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            found = assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            foreach (Assembly a in assemblies)
            {
                if (found != null)
                {
                    break;
                }
                try
                {
                    found = a.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t));
                }
                catch (Exception)
                {
                }
            }
            if (found != null)
            {
                s_types[name] = found;
            }
            return found;
        }
    }
}
