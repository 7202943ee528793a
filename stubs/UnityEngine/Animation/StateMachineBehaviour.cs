// Stand-in for UnityEngine.StateMachineBehaviour and AnimatorStateInfo: the per-state script hooks an Animator calls.
namespace UnityEngine
{
    /// <summary>Passed to the state callbacks; the game reads nothing from it.</summary>
    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
