// Stand-in for UnityEngine.AssetBundleManifest (Unity engine): bundle names and dependencies read from StandaloneWindows/AssetBundleManifest.asset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Lists the bundles and their direct dependencies. File form:
    /// {"type": "UnityEngine.AssetBundleManifest", "fields": {"bundles": [{"name": "prefabui", "dependencies": ["font"]}, ...]}}
    /// </summary>
    public class AssetBundleManifest : Object
    {
        [Serializable]
        internal sealed class Entry
        {
            public string name;
            public string[] dependencies;
        }

        internal Entry[] bundles = new Entry[0];

        public string[] GetAllAssetBundles() => bundles.Select(b => b.name).ToArray();

        /// <summary>Every direct and indirect dependency, each listed after its own dependencies.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> result = new List<string>();
            Collect(assetBundleName, result, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { assetBundleName });
            return result.ToArray();
        }

        private void Collect(string bundle, List<string> result, HashSet<string> seen)
        {
            Entry entry = bundles.FirstOrDefault(b => string.Equals(b.name, bundle, StringComparison.OrdinalIgnoreCase));
            foreach (string dependency in entry?.dependencies ?? new string[0])
            {
                if (seen.Add(dependency))
                {
                    Collect(dependency, result, seen);
                    result.Add(dependency);
                }
            }
        }
    }
}
