/*
 * Instantiates TargetPrefab as a child of the animator's transform on state entry and places it at
 * Offset in local space. Later entries reuse the instance while it still exists.
 */
using UnityEngine;

public class AnimInstantiatePrefabAsChild : StateMachineBehaviour
{
    public GameObject TargetPrefab;
    public Vector3 Offset;

    private GameObject _instance;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if(TargetPrefab && _instance == null)
        {
            _instance = GameObject.Instantiate(TargetPrefab, animator.transform) as GameObject;
            _instance.transform.localPosition = Offset;
        }
    }
}
