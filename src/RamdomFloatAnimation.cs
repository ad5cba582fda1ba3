/*
 * On state entry, sets the named float parameter to a random value from 1 to MaxValue.
 */
using UnityEngine;

public class RamdomFloatAnimation : StateMachineBehaviour {
	public float MaxValue;
	public string Parameter;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat(Parameter, Random.Range(1, MaxValue));
    }
}
