/*
 * Drives the zone selection screen and the settings menus reached from it. Awake works out which
 * zones are locked from saved progress, wires every button to a screen switch, link or action, and
 * registers the screens in the inherited Screens list. Start then picks the opening page and sets
 * which zone buttons respond. Each page change runs OnPageUpdate, which replays zone animations,
 * shows that page's effect and character, and plays or clears the unlock effect. Update keeps the
 * background in parallax with the swiper and schedules idle character animations, while the
 * settings menu sits behind a question checked by CheckParentQuestion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityPersianSupport;
using static CleverKid.Shared;

public class SelectZoneUI : UISystem
{
    SignupManager signupManager;
    /// <summary>
    /// Entry i is true while zone i is locked; Awake fills entries from 1 up, so entry 0 stays
    /// false and the first zone is always open.
    /// </summary>
    public bool[] ZonesLock;

    [Header("Page Manager")]
    public PageSwiperStandard pageSwiper;
    public Transform SelectZoneBG;
    /// <summary>
    /// One entry per zone page, in swiper order; its length sizes ZonesLock.
    /// </summary>
    [SerializeField] GameObject[] Zones;
    /// <summary>
    /// Indexed by page, but OnPageUpdate only ever turns on entries 0 to 3.
    /// </summary>
    [SerializeField] GameObject[] ZoneEffect;
    /// <summary>
    /// Lock overlays for zones after the first, destroyed once a zone's unlock animation has been
    /// seen.
    /// </summary>
    [SerializeField] GameObject[] ZoneLockEffect;
    /// <summary>
    /// Turned on when the parent question page starts and off when the zone page starts; see
    /// PageInit.
    /// </summary>
    [SerializeField] GameObject CanvasBackground;

    [Header("Account")]
    public Text PhoneNumber;

    [Header("Pages")]
    public UIScreen s_SettingMainPage;
    public UIScreen s_GarderioPage;
    public UIScreen s_SupportPage;
    public UIScreen s_SelectZonePage;
    public UIScreen s_ExitConfirmationPage;
    public UIScreen s_AccountPage;
    public UIScreen s_LogoutConfirmPage;
    public UIScreen s_ReportPage;
    public UIScreen s_PSQPage;
    public UIScreen s_AddChildPage;

    public GameObject SelectZonePageUI;

    [Space(1)]
    [Header("Parent Security Question")]
    public Text PSQText;
    public Button PSQBttn;
    public Button PSQBackBtton;
    public InputField PSQInput;
    public Animator InvalidPSQError;
    /// <summary>
    /// Each question's accepted answer is the case with the same index in CheckParentQuestion, so
    /// reordering or adding entries needs a matching change there.
    /// </summary>
    private string[] Questions = new string[5]
                    {
                             "جمع عدد بیست با پانزده"
                            ,"جمع عدد هشت با چهارده"
                            ,"جمع عدد سه با نه"
                            ,"جمع عدد یازده با شش"
                            ,"جمع عدد چهل با هفت"
                    };
    /// <summary>
    /// Index of the question on screen, drawn by PSQInit and read by CheckParentQuestion.
    /// </summary>
    int randomnumber;

    [Header("Select zone UI")]
    public Button SettingBttn;
    public Button ExitBttn;

    [Header("Setting UI")]
    public Toggle MusicToggle;
    public Button GarderioBttn;
    public Button SupportBttn;
    public Button AccountBttn;
    public Button ReportBttn;
    public Button SettingBackBttn;

    [Header("Garderio UI")]
    public Button GarderioBackBttn;
    public Button GarderioURLBttn;
    public Button GarderioEmailBttn;

    [Header("Support Page UI")]
    public Button SupportBackBttn;
    public Button SupportURLBttn;
    public Button SupportEmailBttn;

    [Header("Account Page UI")]
    public Button AccountBackBttn;
    public Button AccountLogOutBttn;
    public Button AccountAddChildBttn;

    [Header("Add Child Page UI")]
    public Button AddChildBackBttn;
    public Button AddChildBttn;

    [Header("Logout Confirm page UI")]
    public Button[] LogOutBackBttn;
    public Button LogOutBttn;

    [Header("Report Page UI")]
    public Button ReportWebPageBttn;
    public Button ReportBackBttn;

    [Header("Exit Page")]
    public Button[] ExitNoBttn;
    public Button ExitYesBttn;

    [Header("zone characters")]
    public GameObject[] Characters;
    public Transform CharactersPosition;
    /// <summary>
    /// Character that Co_RandomCharacterAnimation animates; set by OnPageUpdate and left unchanged
    /// on pages its switch does not cover.
    /// </summary>
    public GameObject CurrentCharacter;

    void Awake()
    {
        signupManager = GetComponent<SignupManager>();

        // Zone i + 1 stays locked until zone i has a DPS count of at least 2, so each zone opens
        // the next. With four zones and counts 3, 1, 0 for zones 0 to 2, the locks come out false,
        // false, true, true. With no zones the loop bound is -1 and nothing runs.
        ZonesLock = new bool[Zones.Length];
        for (int i = 0; i < Zones.Length - 1; i++)
		{
            ZonesLock[i + 1] = LocalDataService.GetZoneDPSCount(i) < 2;
        }

        // OnPageUpdate runs on every page change; Start also calls it once directly for the
        // opening page.
        pageSwiper.OnPageUpdateEvent.AddListener(OnPageUpdate);
        // A new question is drawn each time the parent question page opens, so leaving and
        // returning may show a different one.
        s_PSQPage.OnScreenStart.AddListener(PSQInit);

        ButtonInit();
        PageInit();
    }

    #region ButtonsAndPage
    /// <summary>
    /// Builds the navigation: the settings button leads to the parent question page rather than
    /// straight to settings, settings sub-pages return to its main page, the add-child and
    /// logout-confirm pages return to the account page, and exit's no buttons go back to the
    /// previous screen.
    /// </summary>
    private void ButtonInit()
    {
        PSQBttn.onClick.AddListener(CheckParentQuestion);
        PSQBackBtton.onClick.AddListener(() => { SwitchScreens(s_SelectZonePage); });

        SettingBttn.onClick.AddListener(() => { SwitchScreens(s_PSQPage); });
        ExitBttn.onClick.AddListener(() => { SwitchScreens(s_ExitConfirmationPage); });

        GarderioBttn.onClick.AddListener(() => { SwitchScreens(s_GarderioPage); });
        AccountBttn.onClick.AddListener(() => { SwitchScreens(s_AccountPage); });
        SupportBttn.onClick.AddListener(() => { SwitchScreens(s_SupportPage); });
        ReportBttn.onClick.AddListener(() => { SwitchScreens(s_ReportPage); });
        SettingBackBttn.onClick.AddListener(() => { SwitchScreens(s_SelectZonePage); });

        GarderioBackBttn.onClick.AddListener(() => { SwitchScreens(s_SettingMainPage); });
        GarderioURLBttn.onClick.AddListener(() => { Application.OpenURL("https://partner.example"); });
        GarderioEmailBttn.onClick.AddListener(() => { Application.OpenURL("mailto:info@partner.example"); });

        SupportBackBttn.onClick.AddListener(() => { SwitchScreens(s_SettingMainPage); });
        SupportURLBttn.onClick.AddListener(() => { Application.OpenURL("https://studio.example"); });
        SupportEmailBttn.onClick.AddListener(() => { Application.OpenURL("mailto:info@studio.example"); });

        AccountBackBttn.onClick.AddListener(() => { SwitchScreens(s_SettingMainPage); });
        AccountLogOutBttn.onClick.AddListener(() => { SwitchScreens(s_LogoutConfirmPage); });
        AccountAddChildBttn.onClick.AddListener(() => { SwitchScreens(s_AddChildPage); });

        AddChildBackBttn.onClick.AddListener(() => { SwitchScreens(s_AccountPage); });
        // Add-child hands off to the SignupManager taken from the same GameObject in Awake.
        AddChildBttn.onClick.AddListener(() => { signupManager.SignUp(); });

        // Several back buttons share one target, so each gets the same listener.
        foreach (var item in LogOutBackBttn)
        {
            item.onClick.AddListener(() => { SwitchScreens(s_AccountPage); });
        }

        LogOutBttn.onClick.AddListener(() => { LogOut(); });

        ReportWebPageBttn.onClick.AddListener(() => { Application.OpenURL("https://studio.example/report/"); });
        ReportBackBttn.onClick.AddListener(() => { SwitchScreens(s_SettingMainPage); });

        // SelectZoneManager is looked up on the same GameObject at click time.
        ExitYesBttn.onClick.AddListener(() => { GetComponent<SelectZoneManager>().QuitGame(); });
        foreach (var item in ExitNoBttn)
        {
            item.onClick.AddListener(() => { GoToPrevScreen(); });
        }
    }

    /// <summary>
    /// Adds each assigned screen to the inherited Screens list; an unassigned field fails Unity's
    /// Object check and is skipped. Only the zone page and the question page change
    /// CanvasBackground, so settings pages reached after the question page keep it shown until the
    /// zone page starts again.
    /// </summary>
    private void PageInit()
    {
        if(s_SettingMainPage)
            Screens.Add(s_SettingMainPage);
        if (s_GarderioPage)
            Screens.Add(s_GarderioPage);
        if (s_SupportPage)
            Screens.Add(s_SupportPage);
        if (s_SelectZonePage)
        {
            Screens.Add(s_SelectZonePage);
            s_SelectZonePage.OnScreenStart.AddListener(() =>
            {
                CanvasBackground.gameObject.SetActive(false);
            });
        }
        if (s_ExitConfirmationPage)
            Screens.Add(s_ExitConfirmationPage);
        if (s_AccountPage)
            Screens.Add(s_AccountPage);
        if (s_LogoutConfirmPage)
            Screens.Add(s_LogoutConfirmPage);
        if (s_ReportPage)
            Screens.Add(s_ReportPage);
        if (s_PSQPage)
        {
            Screens.Add(s_PSQPage);
            s_PSQPage.OnScreenStart.AddListener(() =>
            {
                CanvasBackground.gameObject.SetActive(true);
            });
        }
        if (s_AddChildPage)
            Screens.Add(s_AddChildPage);
    }
    #endregion

    private void Start()
    {
        // ShowFirstScreen is inherited and runs after Awake has filled Screens.
        ShowFirstScreen();

        // First-time users get a frozen swiper with the page UI hidden and only the first zone
        // pulsing.
        if (UserData.FirstTime)
        {
            pageSwiper.enabled = false;
            SelectZonePageUI.SetActive(false);
            Zones[0].GetComponent<Animator>().SetTrigger("FirstTimePuls");
        }
        else if(SelectedZoneID != -1)
        {
            // Returning users land on their last zone: the swiper is advanced once per earlier
            // zone, so SelectedZoneID 2 means two GotoNextPage calls.
            for (int i = 0; i < SelectedZoneID; i++)
            {
                pageSwiper.GotoNextPage();
            }
        }
        else
        {
            Zones[0].GetComponent<Animator>().SetTrigger("Start");
        }

        // Zone 0 is skipped because it is never locked. A zone's image and label buttons sit
        // either directly under it or under a child named Animator, so both paths are tried.
        for (int i = 1; i < Zones.Length; i++)
        {
            Transform img = Zones[i].transform.Find("Image");
            Transform lbl = Zones[i].transform.Find("Lable");

            if (img == null)
                img = Zones[i].transform.Find("Animator/Image");

            if (lbl == null)
                lbl = Zones[i].transform.Find("Animator/Lable");

            img.GetComponent<Button>().interactable = !ZonesLock[i];
            lbl.GetComponent<Button>().interactable = !ZonesLock[i];
        }

        // Called directly so the opening page gets its effect, character and unlock handling even
        // before any swipe.
        OnPageUpdate();
        foreach (var item in Characters)
        {
            item.GetComponent<Animator>().Play("LoopRandomGetin");
        }

        // Fills the account section with the signed-in user's phone number.
        PhoneNumber.text = CleverKid.Shared.UserData.TellNumber;
    }

    /// <summary>
    /// Each call resets the whole page state: the current zone gets Start and all others End, then
    /// every character and effect is hidden before this page's ones are shown. The index check lets
    /// pages past the last zone through without touching zone animators.
    /// </summary>
    public void OnPageUpdate()
    {
        int index = pageSwiper.pIndex;
        
        if (index < Zones.Length)
        {
            Zones[index].GetComponent<Animator>().SetTrigger("Start");
        }
        for (int i = 0; i < Zones.Length; i++)
        {
            if (index < Zones.Length && i != index)
            {
                Zones[i].GetComponent<Animator>().SetTrigger("End");
            }
        }

        foreach (var item in Characters)
        {
            item.SetActive(false);
        }

        foreach (var item in ZoneEffect)
        {
            item.SetActive(false);
        }

        // Pages 0 to 5 use characters 0, 2, 1, 1, 3, 2, and only pages 0 to 3 have a zone effect.
        // Any other page shows no character and keeps the previous CurrentCharacter.
        switch (pageSwiper.pIndex)
        {
            case 0:
                ZoneEffect[0].SetActive(true);
                Characters[0].SetActive(true);
                Characters[0].GetComponent<Animator>().Play("LoopRandomGetin");
                CurrentCharacter = Characters[0];
                break;
            case 1:
                ZoneEffect[1].SetActive(true);
                Characters[2].SetActive(true);
                Characters[2].GetComponent<Animator>().Play("LoopRandomGetin");
                CurrentCharacter = Characters[2];
                break;
            case 2:
                ZoneEffect[2].SetActive(true);
                Characters[1].SetActive(true);
                Characters[1].GetComponent<Animator>().Play("LoopRandomGetin");
                CurrentCharacter = Characters[1];
                break;
            case 3:
                ZoneEffect[3].SetActive(true);
                Characters[1].SetActive(true);
                Characters[1].GetComponent<Animator>().Play("LoopRandomGetin");
                CurrentCharacter = Characters[1];
                break;
            case 4:
                Characters[3].SetActive(true);
                Characters[3].GetComponent<Animator>().Play("LoopRandomGetin");
                CurrentCharacter = Characters[3];
                break;
            case 5:
                Characters[2].SetActive(true);
                Characters[2].GetComponent<Animator>().Play("LoopRandomGetin");
                CurrentCharacter = Characters[2];
                break;
        }

        // Zone 0 has no lock, which is why ZoneLockEffect is indexed with index - 1; pages past
        // the zones have none either.
        if (index < Zones.Length && !ZonesLock[index] && index != 0)
        {
            // The first visit to an unlocked zone clears its Locked flag so its animator plays the
            // unlock, and a per-zone PlayerPrefs key records that; later visits just destroy the
            // lock overlay. The key persists, so the unlock plays once per device.
            if (PlayerPrefs.GetInt("UnlockAnimationSeen" + index, 0) == 0)
            {
                if (index != 0)
                    Zones[index].GetComponent<Animator>().SetBool("Locked", false);
                PlayerPrefs.SetInt("UnlockAnimationSeen" + index, 1);
            }
            else
            {
                try
                {
                    // An index past the end of ZoneLockEffect throws here and is only logged; the
                    // rest of the page update has already happened.
                    Destroy(ZoneLockEffect[index - 1]);
                }
                catch
                {
                    Debug.LogError("Can not delete zone lock");
                }
                
                PlayerPrefs.SetInt("UnlockAnimationSeen" + index, 1);
            }
        }
    }

    void Update()
    {
        // Parallax: the background follows the swiper at a sixth of its x position, so a swiper at
        // x = -600 puts the background at x = -100.
        SelectZoneBG.transform.position = new Vector3(pageSwiper.transform.position.x / 6, SelectZoneBG.position.y, SelectZoneBG.position.z);

        // Only one idle-animation coroutine runs at a time, since the flag is set as soon as it
        // starts. Next(10, 20) excludes 20, so the delay is 10 to 19 whole seconds.
        if (!isRndAnimCoroutRunning)
        {
            int delay = new System.Random().Next(10, 20);
            RandomCharacterAnimation(delay);
        }

        // The back key acts as back navigation unless the on-screen keyboard is up, so closing the
        // keyboard does not also leave the screen.
        if (Input.GetKeyDown(KeyCode.Escape) && !TouchScreenKeyboard.visible)
        {
            GoToPrevScreen();
        }
    }

    bool isRndAnimCoroutRunning = false;
    public void RandomCharacterAnimation(int delay)
    {
        StartCoroutine(Co_RandomCharacterAnimation(delay));
    }
    /// <summary>
    /// Picks an index below the animator's RandomAnimationCount parameter and triggers it on
    /// CurrentCharacter. The flag is cleared only after the trigger succeeds; if anything throws,
    /// it stays set and Update schedules no further idle animations.
    /// </summary>
    IEnumerator Co_RandomCharacterAnimation(int delay)
    {
        isRndAnimCoroutRunning = true;

        yield return new WaitForSeconds(delay);//wait for 10 to 20 seconds to trigger character animation.

        try
        {
            Animator anim = CurrentCharacter.GetComponent<Animator>();
            int rand = new System.Random().Next(0, anim.GetInteger("RandomAnimationCount"));
            anim.SetInteger("AdditiveAnimationsIndex", rand);
            anim.SetTrigger("PlayRandomAnimation");

            isRndAnimCoroutRunning = false;
        }
        catch (Exception e)
        {
            Debug.LogError("Error in playing random animation " + e.ToString());
        }
    }

    #region Functions

    /// <summary>
    /// The answer passes only when it equals the fixed number for the question index in
    /// randomnumber; success opens the settings main page, while empty input and a wrong answer
    /// each show their own message through the InvalidPSQError animator.
    /// </summary>
    public void CheckParentQuestion()
    {
        bool result = false;
        if (PSQInput.text != "")
        {
            // Text that is not a number, or too large for an int, reads as 0, a wrong answer.
            int answer;
            int.TryParse(PSQInput.text, out answer);
            switch (randomnumber)
            {
                case 0:
                    if (answer == 35)
                        result = true;
                    break;
                case 1:
                    if (answer == 22)
                        result = true;
                    break;
                case 2:
                    if (answer == 12)
                        result = true;
                    break;
                case 3:
                    if (answer == 17)
                        result = true;
                    break;
                case 4:
                    if (answer == 47)
                        result = true;
                    break;
            }

            if (result)
            {
                SwitchScreens(s_SettingMainPage);
            }
            else
            {
                InvalidPSQError.GetComponent<Text>().text = PersianFixer.FixText("پاسخ وارد شده صحیح نمی باشد", false);
                InvalidPSQError.SetTrigger("Start");
            }
        }
        else
        {
            InvalidPSQError.GetComponent<Text>().text = PersianFixer.FixText("لطفا پاسخ را وارد کنید", false);
            InvalidPSQError.SetTrigger("Start");
        }
    }

    /// <summary>
    /// Runs on each start of the parent question page. Next(0, 5) yields 0 to 4, one per entry of
    /// Questions, and clearing the input drops any earlier attempt.
    /// </summary>
    public void PSQInit()
    {
        System.Random r = new System.Random();
        randomnumber = r.Next(0, Questions.Length);
        PSQText.text = PersianFixer.FixMultiline(Questions[randomnumber], PSQText);
        PSQInput.text = "";
    }

    /// <summary>
    /// Only a successful service logout clears the login flag, replaces UserData with an empty
    /// account and loads the parent scene; on failure the screen stays as it is and a message is
    /// logged.
    /// </summary>
    public void LogOut()
    {
        if (CleverKid.Shared.DataService.LogOut())
        {
            ParentSceneManager.IsLogined = false;
            UserData = new UserAccount();
            CleverKid.Shared.SceneLoader.Load("ParentScene");
        }
        else
        {
            Debug.Log("there is a problem");
        }
    }

    #endregion

}
