// Stand-in for UnityEngine.AnimatorControllerParameter and AnimatorControllerParameterType (Unity engine): one animator parameter.
namespace UnityEngine
{
    /// <summary>A named animator parameter of one type, holding its current value.</summary>
    public class AnimatorControllerParameter
    {
        public string name { get; internal set; }
        public AnimatorControllerParameterType type { get; internal set; }
        internal float floatValue;
        internal int intValue;
        internal bool boolValue;
    }

    /// <summary>The type of an animator parameter.</summary>
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }
}
