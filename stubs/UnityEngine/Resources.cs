// Stand-in for UnityEngine.Resources (Unity engine): loads assets from Assets/Resources beside the running program.
using System;

namespace UnityEngine
{
    /// <summary>Loads Assets/Resources/PATH.* (see AssetLoader for the file forms).</summary>
    public static class Resources
    {
        internal static string Root => Application.dataPath + "/Resources";

        public static Object Load(string path) => AssetLoader.Load(Root, path, typeof(Object), null);

        public static T Load<T>(string path) where T : Object => AssetLoader.Load(Root, path, typeof(T), null) as T;

        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path) };

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path) };

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
