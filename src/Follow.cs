/*
 * Puts this object at target plus offset after each Update, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Follow : MonoBehaviour {
	public Transform target;
	public Vector3 offset;
	void LateUpdate ()
	{
		if (target) {
			transform.position = target.position + offset;
		}
	}
}
