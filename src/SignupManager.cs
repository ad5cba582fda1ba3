using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads the child sign-up form (name, gender and a birth date in the Persian calendar) and hands it
/// to the scene's manager on this object: ParentSceneManager signs a parent up, SelectZoneManager
/// adds a child to the signed-in parent.
/// </summary>
public class SignupManager : MonoBehaviour
{
    public InputField ChildNameInput;
    public Toggle BoyToggle;
    public InputField BirthYearInput;
    public InputField BirthMonthInput;
    public InputField BirthDayInput;

    public void SignUp()
    {
        DateTime birthdate;
        try
        {
            birthdate = new PersianCalendar().ToDateTime(int.Parse(BirthYearInput.text), int.Parse(BirthMonthInput.text), int.Parse(BirthDayInput.text), 0, 0, 0, 0);
        }
        catch (Exception)
        {
            Debug.Log("The birth date is not a date");
            return;
        }

        var parentSceneManager = GetComponent<ParentSceneManager>();
        if (parentSceneManager != null)
        {
            parentSceneManager.SignUp(ChildNameInput.text, BoyToggle.isOn, birthdate);
        }
        else
        {
            GetComponent<SelectZoneManager>().AddChild(ChildNameInput.text, BoyToggle.isOn, birthdate);
        }
    }
}
