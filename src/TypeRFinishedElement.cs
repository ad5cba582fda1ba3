/*
 * A marker that Initial sizes to its sprite at unit scale and then hides; SetState shows or hides
 * its GameObject according to the given state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeRFinishedElement : MonoBehaviour
{

	public enum FinishedState
	{
		active,deactive
	}

	public void Initial()
	{
		GetComponent<RectTransform>().localScale = Vector2.one;
		GetComponent<Image>().SetNativeSize();
		SetState(FinishedState.deactive);
	}

	public void SetState(FinishedState newState)
	{
		switch (newState) {
		case FinishedState.active:
			gameObject.SetActive(true);
			break;
		case FinishedState.deactive:
			gameObject.SetActive(false);
			break;
		default:
			break;
		}
	}
}
