/*
 * Connects an InputField to a shared on-screen KeyboardController. Selecting the field hands it to
 * the keyboard, moves the field up and opens the keyboard; submit or Escape closes it. The
 * keyboard's open and close events are passed on to the field's InputFieldController. Every text
 * change redraws a separate display Text through PersianFixer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityPersianSupport;

[RequireComponent(typeof(InputField))]
[RequireComponent(typeof(InputFieldController))]
[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(GraphicRaycaster))]
public class CustomKeyboard : MonoBehaviour, ISelectHandler, ISubmitHandler
{
    public Text inputFieldText;
    public KeyboardController keyboard;

    void Awake()
    {
        keyboard.OnKeyboardOpens.AddListener(OnKeyboardOpens);
        keyboard.OnKeyboardClosed.AddListener(OnKeyboardCloses);

        GetComponent<InputField>().onValueChanged.AddListener(a =>
        {
            FixInput();
        });
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            keyboard.CloseKeyboard();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (!keyboard.gameObject.activeInHierarchy)
        {
            keyboard.gameObject.SetActive(true);
        }

        // The keyboard is pointed at this field on every select, so one keyboard can serve several
        // fields; CloseKeyboard clears these references again.
        keyboard.inputField = GetComponent<InputField>();
        keyboard.inputFieldText = inputFieldText;
        GetComponent<InputFieldController>().MoveToTop();
        keyboard.OpenKeyboard();
    }

    public void OnSubmit(BaseEventData eventData)
    {
        keyboard.CloseKeyboard();
        GetComponent<InputFieldController>().MoveToOrigin();
    }

    private void OnKeyboardOpens()
    {
        GetComponent<InputFieldController>().OnKeyboardOpens.Invoke();
    }

    private void OnKeyboardCloses()
    {
        GetComponent<InputFieldController>().OnKeyboardClosed.Invoke();
    }
    
    public void FixInput()
    {
        // Only the display Text gets the fixed string; the InputField keeps the raw text that the
        // keyboard's WriteText and BackSpace edit.
        this.inputFieldText.text =	PersianFixer.FixText(GetComponent<InputField>().text, false);
    }
}
