/*
 * Builds the parent scene's screen list for the UISystem base and wires the scene's buttons to
 * ParentSceneManager and SignupManager, both taken from the same GameObject in Awake. Awake
 * registers the pages and listeners, Start shows IntroPage, and Update sends Escape to
 * GoToPrevScreen. ParentSceneManager switches screens and writes TimerText through this
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParentSceneUIController : UISystem
{
    private ParentSceneManager parentSceneManager;
    private SignupManager signupManager;

    [Header("Pages")]
    public UIScreen IntroPage;
    public UIScreen SQPage;
    public UIScreen TOSPage;
    public UIScreen TellNumberPage;
    public UIScreen SignUpPage;
    public UIScreen ActivationPage;
    public UIScreen ChangePhoneNumberDialog;
    public UIScreen ExitPage;
    public UIScreen LoginPopup;
    public UIScreen ErrorPopup;

    [Header("Tell Page")]
    public InputField TellInput;
    public Button TellPageNextBttn;
    public Button TOSBttn;

    [Header("Signup Page")]
    public Button SignupBttn;

    [Header("Activation Page")]
    public Text TimerText;
    public InputField ActivationCodeInput;
    public Button ActivationNextBttn;
    public Button ResendActiveCodeBttn;
    public Button ChangePhoneNumBttn;


    private void Awake()
    {
        // Both components must live on this GameObject, or a click handler below dereferences
        // null.
        parentSceneManager = GetComponent<ParentSceneManager>();
        signupManager = GetComponent<SignupManager>();

        PageInit();
        ButtonInit();
    }

    void PageInit()
    {
        // Each page is added only if assigned in the inspector, so an unset field never puts null
        // into Screens.
        if (IntroPage)
        {
            Screens.Add(IntroPage);
        }
        if (SQPage)
        {
            Screens.Add(SQPage);
        }
        if (TOSPage)
        {
            Screens.Add(TOSPage);
        }
        if (TellNumberPage)
        {
            Screens.Add(TellNumberPage);
        }
        if (SignUpPage)
        {
            Screens.Add(SignUpPage);
        }
        if (ActivationPage)
        {
            Screens.Add(ActivationPage);
        }
        if (ChangePhoneNumberDialog)
        {
            Screens.Add(ChangePhoneNumberDialog);
        }
        if (ExitPage)
        {
            Screens.Add(ExitPage);
        }
    }

    private void ButtonInit()
    {
        TOSBttn.onClick.AddListener(delegate ()
        {
            // TermsAndConditions is restarted on every open, and OverridePrevScreen is set false
            // before SwitchScreens, which UISystem handles.
            TOSPage.GetComponent<TermsAndConditions>().Restart();
            TOSPage.OverridePrevScreen = false;
            SwitchScreens(TOSPage);
        });

        TellPageNextBttn.onClick.AddListener(delegate ()
        {
            // The field is read at click time; the emptiness and format checks happen in
            // SignInRequestActivationCode.
            parentSceneManager.SignInRequestActivationCode(TellInput.text);
        });

        ActivationNextBttn.onClick.AddListener(delegate ()
        {
            parentSceneManager.CheckActivationCode(ActivationCodeInput.text);
        });

        ResendActiveCodeBttn.onClick.AddListener(delegate ()
        {
            parentSceneManager.ResendActivationCode();
        });

        ChangePhoneNumBttn.onClick.AddListener(delegate ()
        {
            // Only opens the dialog; ParentSceneManager.ChangePhoneNumber is what returns to the
            // number page.
            SwitchScreens(ChangePhoneNumberDialog);
        });

        SignupBttn.onClick.AddListener(delegate ()
        {
            signupManager.SignUp();
        });
    }

    private void Start()
    {
        // Start runs after every Awake, so Screens is filled before the first switch.
        ShowFirstScreen();
    }

    private void Update()
    {
        // Escape is ignored while the on-screen keyboard is visible, so closing the keyboard does
        // not also leave the page.
        if (Input.GetKeyDown(KeyCode.Escape) && !TouchScreenKeyboard.visible)
        {
            GoToPrevScreen();
        }
    }

    public override void ShowFirstScreen()
    {
        SwitchScreens(IntroPage);
    }
}
