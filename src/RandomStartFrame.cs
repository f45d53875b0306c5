/*
 * Each time the state is entered, sets the float parameter named paremeter to a random value from
 * 0 to 1 inclusive.
 */
using UnityEngine;

public class RandomStartFrame : StateMachineBehaviour {

    public string paremeter;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        animator.SetFloat(paremeter, Random.Range(0f, 1f));
    }
}
