/*
 * An on-screen keyboard that edits the InputField assigned to inputField, adding text or removing
 * the last character. OpenKeyboard and CloseKeyboard fire the Show and Hide animator triggers,
 * skip repeat calls through KeyboardIsOpen, raise the matching UnityEvents and change the field's
 * canvas sorting. Closing also moves the field back and drops the field references, so a field
 * must be assigned again before the next open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityPersianSupport;
using UnityEngine.Events;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(GraphicRaycaster))]
public class KeyboardController : MonoBehaviour
{
    public UnityEvent OnKeyboardOpens = new UnityEvent();
    public UnityEvent OnKeyboardClosed = new UnityEvent();

    public bool KeyboardIsOpen { get; private set; }
    public InputField inputField;
    public Text inputFieldText;
    public Button SubmitButton;

    void Awake()
    {
        SubmitButton.onClick.AddListener(() => { CloseKeyboard(); });

        GetComponent<Canvas>().overrideSorting = true;
        // The open field is sorted at 102, one above this keyboard, so it draws on top.
        GetComponent<Canvas>().sortingOrder = 101;

        KeyboardIsOpen = false;
        inputField = null;
    }

    /// <summary>
    /// WriteText and BackSpace need inputField, which is set only from a field's select until the
    /// next CloseKeyboard.
    /// </summary>
    public void WriteText(string alphabet)
    {
        inputField.text += alphabet;
    }

    public void BackSpace()
    {
        if (inputField.text.Length > 0)
        {
            inputField.text = inputField.text.Remove(inputField.text.Length - 1);
        }
    }

    public void OpenKeyboard()
    {
        if (!KeyboardIsOpen)
        {
            GetComponent<Animator>().SetTrigger("Show");
            KeyboardIsOpen = true;
            if (inputField)
            {
                inputField.GetComponent<Canvas>().overrideSorting = true;
                inputField.GetComponent<Canvas>().sortingOrder = 102;
            }
            if (OnKeyboardOpens != null)
            {
                OnKeyboardOpens.Invoke();
            }
        }
    }

    public void CloseKeyboard()
    {
        if (KeyboardIsOpen)
        {
            GetComponent<Animator>().SetTrigger("Hide");
            KeyboardIsOpen = false;
            if (inputField)
            {
                inputField.GetComponent<InputFieldController>().MoveToOrigin();
                inputField.GetComponent<Canvas>().overrideSorting = false;
                inputField = null;
                inputFieldText = null;
            }
            if (OnKeyboardClosed != null)
            {
                OnKeyboardClosed.Invoke();
            }
        }
    }
}
