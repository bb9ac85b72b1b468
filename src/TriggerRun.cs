/*
 * Sets the animator's isRunning flag when the attached state is entered.
 */
using UnityEngine;

public class TriggerRun : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isRunning", true);
    }
}
