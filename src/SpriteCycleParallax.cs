/*
 * For a parallax layer, scrolls the sibling SpriteCycle by target x times factor.x and sets its
 * own local y to target y times factor.y. The target defaults to the main camera.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteCycle))]
public class SpriteCycleParallax : MonoBehaviour {

	public Transform target;
    public Vector2 factor;
    SpriteCycle spriteCicle;

	void Awake ()
    {
        spriteCicle = GetComponent<SpriteCycle>();
    }
	void Start () {
		if (!target && Camera.main) {
			target = Camera.main.transform;
		}
	}
	
	void Update () {
		if (target && spriteCicle) {
			spriteCicle.position = target.position.x * factor.x;
            Vector3 pos = this.transform.localPosition;
            pos.y = target.position.y * factor.y;
            transform.localPosition = pos;
        }
    }
}
