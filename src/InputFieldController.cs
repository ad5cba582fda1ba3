using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Lifts its input field to TopPosition while the on-screen keyboard is up and puts it back after.
/// </summary>
public class InputFieldController : MonoBehaviour
{
    public UnityEvent OnKeyboardOpens = new UnityEvent();
    public UnityEvent OnKeyboardClosed = new UnityEvent();
    public Vector2 TopPosition;

    private Vector3 originPosition;
    private bool isMoved;

    public void MoveToTop()
    {
        if (!isMoved)
        {
            originPosition = transform.localPosition;
            isMoved = true;
        }
        GetComponent<RectTransform>().anchoredPosition = TopPosition;
    }

    public void MoveToOrigin()
    {
        if (isMoved)
        {
            transform.localPosition = originPosition;
            isMoved = false;
        }
    }
}
