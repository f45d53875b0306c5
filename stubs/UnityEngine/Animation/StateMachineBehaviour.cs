// Stand-in for Unity's UnityEngine.StateMachineBehaviour: the Animator calls these when one of its states is entered.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }
}
