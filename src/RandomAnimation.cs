/*
 * On state entry, sets the named int parameter to 0 through MaxValue-1, since integer Random.Range
 * leaves out the maximum.
 */
using UnityEngine;

public class RandomAnimation : StateMachineBehaviour {
	public int MaxValue;
	public string Parameter;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger(Parameter, Random.Range(0, MaxValue));
    }
}
