// Stand-in for UnityEngine.Vector2Int (Unity engine): 2D integer value type.
using System;

namespace UnityEngine
{
    /// <summary>2D vector of ints.</summary>
    [Serializable]
    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
