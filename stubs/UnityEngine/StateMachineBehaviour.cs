// Stand-in for UnityEngine.StateMachineBehaviour (Unity engine): script attached to an animator state; nothing calls it without controller assets.
namespace UnityEngine
{
    /// <summary>Base of animator state scripts, with the state callbacks the game overrides.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
