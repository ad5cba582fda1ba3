/*
 * Shows or hides the picture displayed once a path is completed. Initial resets the scale to 1,
 * sizes the image to its sprite and starts it hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TypeGFinishedElement : MonoBehaviour {
    public enum FinishedState
    { active, deactive};

    public void Initial()
    {
        this.GetComponent<RectTransform>().localScale = Vector2.one;
        this.GetComponent<Image>().SetNativeSize();
        SetState(FinishedState.deactive);
    }
    /// <summary>
    /// Only the GameObject's active flag changes; any other enum value is ignored.
    /// </summary>
    public void SetState(FinishedState newState)
    {
        switch (newState)
        {
            case FinishedState.active:
                this.gameObject.SetActive(true);
                break;
            case FinishedState.deactive:
                this.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }
}
