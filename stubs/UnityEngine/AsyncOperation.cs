// Stand-in for UnityEngine.AsyncOperation, ResourceRequest, AssetBundleCreateRequest and AssetBundleRequest (Unity engine): loads finish at once; a yield on one resumes next frame.
namespace UnityEngine
{
    /// <summary>A load in progress; coroutines that yield it resume once it is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;

        public float progress => isDone ? 1f : 0f;
    }

    /// <summary>Result of Resources.LoadAsync.</summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Result of AssetBundle.LoadFromFileAsync.</summary>
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    /// <summary>Result of AssetBundle.LoadAssetAsync and LoadAllAssetsAsync.</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }

        public Object[] allAssets { get; internal set; }
    }
}
