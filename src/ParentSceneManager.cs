/*
 * Runs the parent gate and phone login of the parent scene. A random addition question must be
 * answered before the terms page opens. Then a phone number goes to the shared DataService, which
 * leads either to the activation-code page or to sign-up. Each server call runs as a coroutine: it
 * shows the loading animator, waits on DataService, reads that call's result property, hides the
 * loading animator and switches screens through the ParentSceneUIController on the same object.
 * TellNumber holds the last requested number, and the timer limits resends in Update; a valid code
 * sets the static IsLogined flag.
 */
using static CleverKid.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityPersianSupport;

public class ParentSceneManager : MonoBehaviour
{
    public Animator Loading;

    private ParentSceneUIController UIController;

    [Header("Activation code elements")]
    public const float ResendTime = 120;
    public Button ResendButton;

    [Header("Invalid Input Dialogs")]
    public Animator InvalidPhoneNumberDialog;
    public Animator InvalidActivationCodeDialog;
    public Animator InvalidParentQuestionDialog;

    [Header("InputFields")]
    public InputField ChildAgeInput;
    public InputField ChildNameInput;

    /// <summary>
    /// CreateParentSQ picks from these, and the index order must match the cases in CheckParentSQ,
    /// each of which holds the answer to the question at that index.
    /// </summary>
    private readonly string[] ParentSQ = new string[]
    {
        "جمع عدد بیست با پانزده",
        "جمع عدد هشت با چهارده",
        "جمع عدد سه با نه",
        "جمع عدد یازده با شش",
        "جمع عدد چهل با هفت"
    };

    /// <summary>
    /// Set only after a number passes validation, and cleared when the server returns nothing;
    /// SignUp and ResendActivationCode reuse it.
    /// </summary>
    private string TellNumber;
    private bool? Gender = null;

    /// <summary>
    /// Static, so it outlives this scene; set to true only after the server accepts an activation
    /// code.
    /// </summary>
    public static bool IsLogined = false;
    int randomSQIndex;
    public Timer timer { get; private set; }

    public Text ParentSQText ;

    /// <summary>
    /// Read and cleared in OnApplicationFocus.
    /// </summary>
    bool CheckSubscriptionRequired = false;

    private void Awake()
    {
        // The UI controller must sit on the same GameObject, or every screen switch below throws a
        // NullReferenceException.
        UIController = GetComponent<ParentSceneUIController>();
    }

    void Start()
    {
        Initialize();
        CreateParentSQ();
        // Update dereferences timer every frame, and Unity runs Start before the first Update, so
        // creating it here is enough.
        timer = new Timer();
    }

    public void CreateParentSQ()
    {
        // Next(0, Length) excludes its upper bound, so with five questions the index is 0 to 4.
        System.Random rnd = new System.Random();
        randomSQIndex = rnd.Next(0, ParentSQ.Length);
        ParentSQText.text = PersianFixer.FixMultiline(ParentSQ[randomSQIndex], ParentSQText);
    }
    private void Initialize()
    {
        Gender = null;
    }

    void Update()
    {
        if (timer.isTimerRunning)
        {
            // For example, 45 seconds elapsed gives 120 - 45 = 75 left, so the resend button stays
            // disabled.
            float secondsLeft = ParentSceneManager.ResendTime - timer.GetCurentTime();
            if (secondsLeft > 0)
            {
                if (ResendButton.IsInteractable())
                {
                    ResendButton.interactable = false;
                }
            }
            else
            {
                timer.StopTimer();
                // Clamped so the timer text never shows a negative time.
                secondsLeft = 0;
                if (!ResendButton.IsInteractable())
                {
                    ResendButton.interactable = true;
                }
            }

            UIController.TimerText.text = timer.GetFormattedTime(secondsLeft, Timer.FormatMode.MM_SS);
        }
    }

    public void CheckParentSQ(InputField input)
    {
        bool check = false;
        var Image = input.GetComponent<Image>();

        // Empty input gets its own prompt; any other text is parsed and compared.
        if (input.text != "")
        {
            // Text that is not a number, or too large for an int, reads as 0, a wrong answer.
            int answer;
            int.TryParse(input.text, out answer);
            // For example, when the index is 2, only 12 passes, while 13 or 12a (which parses to
            // 0) fails.
            switch (randomSQIndex)
            {
                case 0:
                    if (answer == 35) { check = true; }
                    break;
                case 1:
                    if (answer == 22) { check = true; }
                    break;
                case 2:
                    if (answer == 12) { check = true; }
                    break;
                case 3:
                    if (answer == 17) { check = true; }
                    break;
                case 4:
                    if (answer == 47) { check = true; }
                    break;
            }

            if (check)
            {
                // A correct answer is the only way from this check to the terms page.
                UIController.SwitchScreens(UIController.TOSPage);
            }
            else
            {
                InvalidParentQuestionDialog.transform.Find("Text").GetComponent<Text>().text = PersianFixer.FixText("پاسخ صحیح نمی باشد", false);
                InvalidParentQuestionDialog.SetTrigger("Start");
            }
        }
        else
        {
            InvalidParentQuestionDialog.transform.Find("Text").GetComponent<Text>().text = PersianFixer.FixText("برای ورود پاسخ سوال را وارد کنید", false);
            InvalidParentQuestionDialog.SetTrigger("Start");
        }
    }
    public void SetGender(bool gender)
    {
        Gender = gender;
    }
    void ShowLoadingEffect()
    {
        Loading.SetTrigger("Start");
    }

    void HideLoadingEffect()
    {
        Loading.SetTrigger("End");
    }

    public void SignUp(string childName, bool gender, DateTime childBirthdate)
    {
        ShowLoadingEffect();
        // The family name is sent empty and the age as 0. TellNumber comes from an earlier
        // validated sign-in request, so that step must have run first.
        StartCoroutine(Co_SignUp(childName, "", gender, 0, childBirthdate, TellNumber));
    }

    private IEnumerator Co_SignUp(string childname, string childfamily, bool gndr, int age, DateTime birthdate, string parenttell)
    {
        // The DataService coroutine leaves its outcome in GetSignUpResult, which is read only
        // after the yield completes.
        yield return CleverKid.Shared.DataService.SignUp(childname, childfamily, gndr, age, birthdate, parenttell);
        var result = (CleverKid.Shared.DataService.GetSignUpResult);
        HideLoadingEffect();
        // A UPID above zero marks a created account; a null result or a zero UPID shows the error
        // popup.
        if (result != null && result.UPID > 0)
        {//Entered With Success
            UIController.SwitchScreens(UIController.ActivationPage);
            // Stored as the shared UserData so that Co_CheckActivationCode can send it with the
            // code.
            CleverKid.Shared.UserData = result;

            //Starting the timer
            timer.StartTimer();
        }
        else
        {// Was not Entered with success
            Debug.Log("There is a problem in signup");

            //Showing error popup
            UIController.ErrorPopup.transform.Find("Text").gameObject.GetComponent<Text>().text = PersianFixer.FixText("خطا در ارسال اطلاعات!", false);
            UIController.SwitchScreens(UIController.ErrorPopup);
        }

    }

    /*road to activation page*/
    public void ChangePhoneNumber()
    {
        UIController.SwitchScreens(UIController.TellNumberPage);
    }
    public void ResendActivationCode()
    {
        // Resends to the stored TellNumber without validation or the loading animation; Update
        // keeps the resend button disabled until ResendTime passes.
        StartCoroutine(Co_RequestActivationCode(TellNumber));
    }
    public void SignInRequestActivationCode(string tellNumber)
    {
        //Checking Tellnumber validation
        if (tellNumber == TellNumber)
        {
            // When the number matches the last request, the user returns to the activation page
            // without a new server call, and the running countdown is kept.
            UIController.SwitchScreens(UIController.ActivationPage);
            return;
        }

        if (!CheckEmptyInput(tellNumber))
        {
            InvalidPhoneNumberDialog.transform.Find("Text").GetComponent<Text>().text = PersianFixer.FixText("لطفا شماره تلفن خود را وارد کنید", false);
            InvalidPhoneNumberDialog.SetTrigger("Start");
            return;
        }
        else if (tellNumber.Length < 11 || !Regex.IsMatch(tellNumber, "^09\\d{9}$"))
        {
            // The pattern needs 09 followed by nine digits, 11 characters in all. For example,
            // 09123456789 passes, but 9123456789 and 0912345678a fail.
            InvalidPhoneNumberDialog.transform.Find("Text").GetComponent<Text>().text = PersianFixer.FixText("شماره تلفن نامعتبر است", false);
            InvalidPhoneNumberDialog.SetTrigger("Start");
            return;
        }


        //Requesting the code from server
        ShowLoadingEffect();
        // Stored before the reply arrives so that resend and sign-up can use it.
        TellNumber = tellNumber;
        StartCoroutine(Co_RequestActivationCode(tellNumber));
    }

    private IEnumerator Co_RequestActivationCode(string tellnumber)
    {
        // The result is read from SignInResult only after the DataService coroutine finishes.
        yield return CleverKid.Shared.DataService.SignIn(tellnumber);
        var result = (CleverKid.Shared.DataService.SignInResult);

        Debug.Log("result Recieved!");
        if (result != null)
        {
            Debug.Log(result.AccountID);
            Debug.Log(result.Age);
            Debug.Log(result.ChildFamilyName);
            Debug.Log(result.ChildName);
            Debug.Log(result.FirstTime);
            Debug.Log(result.UCID);
        }

        // Reset on every reply before branching, and started again only on the existing-account
        // path.
        timer.ResetTimer();
        HideLoadingEffect();

        if (result == null)
        {
            UIController.ErrorPopup.transform.Find("Text").gameObject.GetComponent<Text>().text = PersianFixer.FixText("خطا در اتصال به سرور!", false);
            UIController.SwitchScreens(UIController.ErrorPopup);
            // Cleared so that the same number is not short-circuited to the activation page next
            // time and gets a real request instead.
            TellNumber = "";
            yield break;
        }
        else if (result.UPID > 0)
        {
            // A positive UPID means the number belongs to an existing account, so the user goes
            // straight to code entry. Otherwise the sign-up page collects the child's details, and
            // Co_SignUp creates the account.
            Debug.Log("has UPID!");
            //To ActivationCode page
            UIController.SwitchScreens(UIController.ActivationPage);

            //Starting the timer
            timer.StartTimer();
            CleverKid.Shared.UserData = result;
            yield break;
        }
        else
        {
            //To SignUp Page
            UIController.SwitchScreens(UIController.SignUpPage);
            yield break;
        }
    }

    public void CheckActivationCode(string input)
    {
        // Only spaces count as empty here, unlike CheckEmptyInput, which also treats tabs and
        // newlines as blank.
        if (Regex.IsMatch(input, "^ *$"))
        {
            InvalidActivationCodeDialog.transform.Find("Text").GetComponent<Text>().text = PersianFixer.FixText("لطفا کد ارسال شده را وارد نمایید", false);
            InvalidActivationCodeDialog.SetTrigger("Start");
            return;
        }

        // Codes shorter than five characters are rejected locally; for example, 1234 shows the
        // wrong-code message without a server call.
        if (input.Length < 5)
        {
            InvalidActivationCodeDialog.transform.Find("Text").GetComponent<Text>().text = PersianFixer.FixText("کد وارد شده صحیح نمی باشد", false);
            InvalidActivationCodeDialog.SetTrigger("Start");
            return;
        }
        try
        {
            ShowLoadingEffect();
            StartCoroutine(Co_CheckActivationCode(input));
        }
        catch (Exception e)
        {
            HideLoadingEffect();
            Debug.Log(e.Message);
            UIController.ErrorPopup.transform.Find("Text").gameObject.GetComponent<Text>().text = PersianFixer.FixText("خطا در اتصال به سرور!", false);
            UIController.SwitchScreens(UIController.ErrorPopup);
        }
    }

    private IEnumerator Co_CheckActivationCode(string input)
    {
        // Sends the UserData saved by sign-in or sign-up together with the code; the result is
        // tested as a bool after the yield.
        yield return CleverKid.Shared.DataService.ActivateUser(CleverKid.Shared.UserData, input);
        var result = (CleverKid.Shared.DataService.ActivateUserResult);

        HideLoadingEffect();

        if (result)
        {
            IsLogined = true;
            UIController.SwitchScreens(UIController.LoginPopup);
            Debug.Log("Logged in!");
        }
        else
        {
            //Invalid Code
            InvalidActivationCodeDialog.transform.Find("Text").GetComponent<Text>().text = PersianFixer.FixText("کد وارد شده صحیح نمی باشد", false);
            InvalidActivationCodeDialog.SetTrigger("Start");
        }
    }

    bool CheckEmptyInput(string input)
    {
        // \s matches spaces, tabs and newlines, so blank text of any kind returns false; true
        // means the input is non-empty.
        if (Regex.IsMatch(input, "^\\s*$"))
        {
            return false;
        }

        return true;
    }


    public void HidePopup()
    {
        // The loading animation stays up until CheckSubscriptionStatus has started the SelectZone
        // scene load.
        ShowLoadingEffect();
        StartCoroutine(CheckSubscriptionStatus());
    }

    IEnumerator CheckSubscriptionStatus()
    {
        // Reads UserData.UPID, so a successful sign-in or sign-up must have set UserData first.
        yield return CleverKid.Shared.DataService.CheckUserSubscriptionStatus(CleverKid.Shared.UserData.UPID);

        CleverKid.Shared.DataService.SyncUserSubVersion();

        // The scene load starts before the loading animation is hidden.
        CleverKid.Shared.SceneLoader.Load("SelectZone");
        HideLoadingEffect();
    }
    public void RestartTheGame(int delay)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Passes the delay to doRestart on the current Android activity; both Java wrappers are
        // then disposed to release their references.
        currentActivity.Call("doRestart", delay);
        unityPlayer.Dispose();
        currentActivity.Dispose();
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    private void OnApplicationQuit()
    {
        // Logs are committed on quit and on every pause change, whether pausing or resuming.
        StartCoroutine(LogSystem.CommitLogs());
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            if (CheckSubscriptionRequired)
            {
                // Cleared before the coroutine starts, so further focus events do not start a
                // second check.
                CheckSubscriptionRequired = false;
                StartCoroutine(CheckSubscriptionStatus());
            }
        }
    }

    private void OnApplicationPause(bool pause)
    {
        StartCoroutine(LogSystem.CommitLogs());
    }
}
