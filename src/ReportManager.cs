/*
 * Drives a report screen that collects parent details. Start fills two year dropdowns, the menu
 * methods switch between the report-type menu, the parent-info menu and the zone canvas, and
 * SendReportRequest checks the inputs. The remaining public methods open fixed web, mail and phone
 * links.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReportManager : MonoBehaviour
{
    private struct Report
    {
        public string MotherName, MotherEducation, MotherAge, FatherName, FatherEducation, FatherAge, Address;
        public bool Maktoob, EmailOption, Site;
        public string Neshani, Email, SiteUsername, SitePassword;
        public bool Weekly, Monthly, Perseason, Yearly, Nimrokh, ProgressPercentage, ProgressRate;


        /// <summary>
        /// The int parameter is unused. In C#, new Report() with no arguments zero-fills the struct
        /// and leaves the strings null; only a call that binds this constructor, such as new
        /// Report(0), sets them to empty strings.
        /// </summary>
        public Report(int i=0)
        {
            MotherName = "";
            MotherEducation = "";
            MotherAge = "";
            FatherName = "";
            FatherEducation = "";
            FatherAge = "";
            Address = "";

            Maktoob = false;
            EmailOption = false;
            Site = false;

            Neshani = "";
            Email = "";
            SiteUsername = "";
            SitePassword = "";

            Weekly = false;
            Monthly = false;
            Perseason = false;
            Yearly = false;
            Nimrokh = false;
            ProgressPercentage = false;
            ProgressRate = false;
        }

    }

    private Report report;

    [Header("Menu")]
    public Canvas ReportCanvas;
    public Canvas SelectZoneCanvase;
    public GameObject ReportModeMenu;
    public GameObject ParentInfoMenu;

    [Space(1)]
    [Header("InputFields")]
    public InputField MotherNameField;
    public InputField FatherNameField;
    public InputField EducationField;
    [Space(1)]
    [Header("Parent Birthday Variables")]
    public Dropdown FatherBirthDay;
    /// <summary>
    /// These flags gate SendReportRequest's birthday checks; while a flag is false, that parent's
    /// birthday counts as missing.
    /// </summary>
    private bool FatherHasBirthDay=false;
    public Dropdown MotherBirthDay;
    private bool MotherHasBirthDay = false;
    private int ReportCurrentPage = 0;
    private void Start()
    {
        List<string> options  = new List<string>();

        // Adds one text entry per year from 1300 to 1400, 101 in all, and then a final "-" entry.
        for(int i = 1300; i <= 1400; i++)
        {
            options.Add(i+"");
        }
        options.Add("-");
        FatherBirthDay.AddOptions(options);
        FatherBirthDay.value = options.Count;
        MotherBirthDay.AddOptions(options);
        MotherBirthDay.value = options.Count;
        // Hiding the label and showing the placeholder makes each dropdown start with no visible
        // year.
        MotherBirthDay.transform.Find("Label").gameObject.SetActive(false);
        FatherBirthDay.transform.Find("Label").gameObject.SetActive(false);
        MotherBirthDay.transform.Find("PlaceHolder").gameObject.SetActive(true);
        FatherBirthDay.transform.Find("PlaceHolder").gameObject.SetActive(true);
    }
    public void SetReportMode(int reporttpye)
    {
        // Only logs the chosen mode; 0 and 1 are the handled values, and any other does nothing.
        switch (reporttpye) {
            case 0:
                Debug.Log("report type : Compelete");
                break;
            case 1:
                Debug.Log("report type : Zone by Zone");
                break;
        }
    }
    public void SendReportRequest()
    {
        // Each check runs independently, so every missing field is logged, not just the first.
        bool InputError = false;

        // "^ +$" is true only when the text is all spaces, so a name of two words passes.
        if (MotherNameField.text.Equals("") || System.Text.RegularExpressions.Regex.IsMatch(MotherNameField.text, "^ +$"))
        {
            Debug.Log("Empty input on : MotherNameField");
            InputError = true;
        }
        if (FatherNameField.text.Equals("") || System.Text.RegularExpressions.Regex.IsMatch(FatherNameField.text, "^ +$") )
        {
            Debug.Log("Empty Input on : FatherNameField");
            InputError = true;
        }
        if (!FatherHasBirthDay)
        {
            Debug.Log("Empty Input on : Father BirthDay");
            InputError = true;
        }
        if (!MotherHasBirthDay)
        {
            Debug.Log("Empty input on : Mother BirthDay");
            InputError = true;
        }

    }
    public void BackToReportTypeMenu()
    {
        ReportModeMenu.SetActive(true);
        ParentInfoMenu.SetActive(false);
    }
    /// <summary>
    /// Returns to the zone canvas and resets the inner menus, so the report-type menu shows first
    /// on the next visit.
    /// </summary>
    public void BackToSelectZoneMenu()
    {
        ReportCanvas.gameObject.SetActive(false);
        SelectZoneCanvase.gameObject.SetActive(true);
        ParentInfoMenu.SetActive(false);
        ReportModeMenu.SetActive(true);
    }
    public void NextToParentInfoMenu()
    {
        ParentInfoMenu.SetActive(true);
        ReportModeMenu.SetActive(false);
    }
    public void ScrollToPBValue(Dropdown dropdown)
    {
        // Maps the selected index onto the scrollbar range: index 50 gives 0.5 and index 100 gives
        // 1.
        dropdown.transform.Find("Dropdown List").transform.Find("Scrollbar").GetComponent<Scrollbar>().value = (dropdown.value / 100f);
        Debug.Log("Select");
    }
    /// <summary>
    /// Each Open method passes a fixed web, mailto or tel link to Application.OpenURL, which hands
    /// it to the platform's handler for that scheme.
    /// </summary>
    public void OpenGarderioURL()
    {
        Application.OpenURL("https://studio-one.example");
    }
    public void OpenGarderioEmail()
    {
        Application.OpenURL("mailto:info@studio-one.example");
    }
    public void OpenDradarelWebPage()
    {
        Application.OpenURL("https://games-two.example");
    }
    public void OpenSupportEmail()
    {
        Application.OpenURL("mailto:info@games-two.example");
    }
    public void OpenPhone_Work()
    {
        Application.OpenURL("tel:00000000000");
    }
}
