// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle is a folder under StreamingAssets; its assets load by name, ignoring case.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>A folder of assets opened by path; LoadAsset finds NAME.* anywhere inside it.</summary>
    public class AssetBundle : Object
    {
        internal string m_dir;
        internal readonly List<Object> m_assets = new List<Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string dir = Path.GetFullPath(path).TrimEnd('/', '\\');
            return new AssetBundle { m_dir = dir, name = Path.GetFileName(dir) };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };

        public T LoadAsset<T>(string name) where T : Object => AssetLoader.Load(m_dir, name, typeof(T), this) as T;

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest { asset = LoadAsset<T>(name) };

        public Object[] LoadAllAssets() => AssetLoader.LoadAll(m_dir, this);

        public AssetBundleRequest LoadAllAssetsAsync() => new AssetBundleRequest { allAssets = LoadAllAssets() };

        /// <summary>Closes the bundle; with true, also destroys every asset loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                m_assets.ForEach(Engine.DestroyNow);
            }
            m_assets.Clear();
            AssetLoader.Forget(m_dir);
            m_destroyed = true;
        }
    }
}
