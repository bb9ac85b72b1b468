using UnityEngine;

/// <summary>
/// Clears isDead on entering the state, so the death transition fires once and does not loop.
/// </summary>
public class DeathFlagCancel : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetBool("isDead", false);
	}
}
