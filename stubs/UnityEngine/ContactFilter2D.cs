// Stand-in for UnityEngine.ContactFilter2D (Unity engine): which colliders a 2D query keeps.
namespace UnityEngine
{
    /// <summary>Query filter: by layer mask when set, and triggers only when useTriggers.</summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;
        internal bool useLayerMask;
        internal LayerMask layerMask;

        public void SetLayerMask(LayerMask layerMask)
        {
            this.layerMask = layerMask;
            useLayerMask = true;
        }

        internal bool KeepsInternal(Collider2D collider)
        {
            return (useTriggers || !collider.isTrigger) && (!useLayerMask || (layerMask.value & (1 << collider.gameObject.layer)) != 0);
        }
    }
}
