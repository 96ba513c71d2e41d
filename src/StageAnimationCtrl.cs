/*
 * Two context menu commands walk the whole hierarchy below this object depth first and set
 * OptimizationUpdate to false or true on each SpineOptimization found; the object's own component
 * is not touched.
 */
using UnityEngine;

public class StageAnimationCtrl : MonoBehaviour
{
    [ContextMenu("关闭场景所有Spine植被运动")]
    public void DisenableSkeAnimation()
    {
        StoreSpineChildrenTrans(transform, false);
    }

    [ContextMenu("激活场景所有Spine植被运动")]
    public void EnableSkeAnimation()
    {
        StoreSpineChildrenTrans(transform, true);
    }

    private void StoreSpineChildrenTrans(Transform trans, bool validUpdate)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform child = trans.GetChild(i);
            SpineOptimization sp = child.GetComponent<SpineOptimization>();

            if (sp)
            {
                sp.OptimizationUpdate = validUpdate;
            }

            StoreSpineChildrenTrans(child, validUpdate);
        }
    }
}
