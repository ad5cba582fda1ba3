/*
 * Each frame, turns the character left or right from horizontal input and sets the Animator's
 * Forward parameter to the input's magnitude.
 */
using UnityEngine;

public class CharacterMotion : MonoBehaviour {

	Animator animator;

	void Start () {
		animator = GetComponent<Animator>();
	}
	void Update () {
		var dir = Input.GetAxis("Horizontal");
		Vector3 orient = transform.localEulerAngles;
		if (dir < 0) {
			orient.y = 180;
		} else if (dir > 0) {
			orient.y = 0;
		}
		transform.localRotation = Quaternion.Euler (orient);
		animator.SetFloat ("Forward", Mathf.Abs(dir));
	}
}
