/*
 * Five animator state behaviours each set one bool parameter on the owning Animator to false when
 * the state they are attached to exits. This means a flag that was raised to enter a hit or
 * class-specific state does not stay true after that state ends.
 */
using UnityEngine;

/// <summary>
/// The parameter is matched by its exact string name, so it must match a bool declared in the
/// Animator controller.
/// </summary>
public class isHitCheck : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isHit", false);
    }
}

public class kannushiCheck : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isKannushi", false);
    }
}

public class roninCheck : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isRonin", false);
    }
}

public class samuraiCheck : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isSamurai", false);
    }
}

public class shinobiCheck : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isShinobi", false);
    }
}
