using UnityEngine;

/**
 * This script should be attached to the balloon in order to control
 * the Active bool. This script avoid an infinte loop of animation caused due to 
 * the way the States are invoked either due to Guard or Exit times.
 */
public class DisableActive : StateMachineBehaviour
{
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Clearing Active on entry keeps the state machine from re-entering the balloon animation
        // over and over.
        animator.SetBool("Active", false);
    }
}
