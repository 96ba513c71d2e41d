// Stand-in for UnityEngine.Shader (Unity engine): one named Shader per name, stable property ids, global values kept.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Shader asset known by name.</summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Vector4> s_Globals = new Dictionary<string, Vector4>();

        internal Shader()
        {
        }

        /// <summary>The same Shader object for the same name, every call.</summary>
        public static Shader Find(string name)
        {
            if (!s_Found.TryGetValue(name, out Shader shader))
            {
                s_Found[name] = shader = new Shader { name = name };
            }
            return shader;
        }

        /// <summary>The same id for the same name, every call; distinct names get distinct ids.</summary>
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                s_Ids[name] = id = s_Ids.Count + 1;
            }
            return id;
        }

        public static void SetGlobalVector(string name, Vector4 value) => s_Globals[name] = value;
    }
}
