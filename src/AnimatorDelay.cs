/*
 * On each enable, waits delay seconds, then fires the Animator's "Start" trigger on this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorDelay : MonoBehaviour {

	public float delay;
	
	void OnEnable () {
		StartCoroutine(StartAnimation());
    }

    IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(delay);
        GetComponent<Animator>().SetTrigger("Start");
    }
}
