/*
 * On entering the state machine, sets the integer parameter named paremeter to a random index for
 * transitions to choose from.
 */
using UnityEngine;

public class RandomAnimation : StateMachineBehaviour {

    public string paremeter;
    public int animationsCount;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // The integer Random.Range excludes its maximum: animationsCount 3 gives 0, 1 or 2, and 0
        // or 1 always gives 0.
        animator.SetInteger(paremeter, Random.Range(0, animationsCount));
    }
}
