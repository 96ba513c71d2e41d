// Stand-in for UnityEngine.ISerializationCallbackReceiver (Unity engine): hooks the core calls around loading and Instantiate copies.
namespace UnityEngine
{
    /// <summary>OnBeforeSerialize runs on the source of an Instantiate copy; OnAfterDeserialize after a load or copy.</summary>
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
