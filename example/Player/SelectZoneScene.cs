// The Player: the SelectZone scene (zones, settings behind the parent question, account, report, exit) and the parents' report form.
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the zone-selection scene in code: a swipeable row of six zone pictures with their
    /// effects and characters, a set of hidden settings pages behind a parent question, and a
    /// separate report canvas. Every page, button, input and label is created first and then
    /// handed, field by field, to three components that share one object: SelectZoneManager takes
    /// the swiper, zones, characters and tutorial, SelectZoneUI takes the pages and most buttons,
    /// and SignupManager takes the add-child inputs. The arrows, zone buttons, parents button and
    /// report-form buttons get their click targets here; the other buttons are handed over without
    /// one. The report form is built last, as its own inactive canvas that swaps places with the
    /// main one.
    /// </summary>
    static class SelectZoneScene
    {
        /// <summary>
        /// Zone pictures and lock effects are sized from this count, while the effect and character
        /// arrays have a fixed length of four.
        /// </summary>
        const int ZoneCount = 6;

        /// <summary>Sets a field the inspector shows, private ones included.</summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// Every page handed to SelectZoneUI below is built through this, so each carries a
        /// UIScreen and stays inactive unless active is passed.
        /// </summary>
        static UIScreen Page(string name, Transform parent, bool active = false) => Player.Build.Page(name, parent, active).AddComponent<UIScreen>();

        public static void Build()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvasGo = Player.Build.Canvas("Canvas");
            var canvas = canvasGo.transform;
            // Two full-HD layers behind the pages: CanvasBackground reaches SelectZoneUI by
            // reflection, SelectZoneBG through its public field.
            var background = Player.Build.Node("CanvasBackground", canvas, 0, 0, 1920, 1080);
            var zoneBG = Player.Build.Node("SelectZoneBG", canvas, 0, 0, 1920, 1080).transform;

            // The zone page: the swiper's pages are the zones, one every 3000 px to the left, so each step
            // of the swiper (+3000 px) brings the next zone to the centre.
            var zonePage = Page("SelectZonePage", canvas, true);
            var swiperGo = Player.Build.Node("PageSwiper", zonePage.transform, 0, 0, 1920, 1080, typeof(HorizontalLayoutGroup), typeof(PageSwiperStandard));
            var swiper = swiperGo.GetComponent<PageSwiperStandard>();
            var zones = new GameObject[ZoneCount];
            var effects = new GameObject[4];
            // One lock effect for each zone after the first: zone i's lock sits at index i − 1, so
            // zone 0 has none.
            var lockEffects = new GameObject[ZoneCount - 1];
            for (int i = 0; i < ZoneCount; i++)
            {
                // The page's picture is what a swipe grabs.
                zones[i] = Player.Build.Image("Zone" + i, swiperGo.transform, -3000 * i, 0, 1920, 1080, Assets.Sprite("Zone" + i, 1920, 1080)).gameObject;
                zones[i].AddComponent<Animator>();
                // Only zones 0 to 3 get an effect, because the effects array holds four.
                if (i < effects.Length)
                {
                    // The zone's effect starts its animation a moment after it shows, with a burst of sparkles that ends by itself.
                    effects[i] = Player.Build.Node("ZoneEffect", zones[i].transform, 0, 0, 1920, 1080, typeof(Animator), typeof(AnimatorDelay));
                    effects[i].GetComponent<AnimatorDelay>().delay = 0.5f;
                    var sparkles = Player.Build.Node("Sparkles", effects[i].transform, 0, 200, 600, 300, typeof(CFX_AutoDestructShuriken));
                    // With OnlyDeactivate set, the sparkles object is switched off when its burst
                    // ends instead of being destroyed, so it stays in the hierarchy.
                    sparkles.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
                    sparkles.GetComponent<ParticleSystem>().duration = 1.5f;
                }
                if (i > 0) lockEffects[i - 1] = Player.Build.Node("ZoneLockEffect", zones[i].transform, 0, 50, 600, 600);
            }

            var pageUI = Player.Build.Node("SelectZonePageUI", zonePage.transform, 0, 0, 1920, 1080);
            // Right to left: the next zone lies to the left.
            swiper.NextPageArrow = Player.Build.Button("NextPageArrow", pageUI.transform, -840, 0, 160, 160).Calls(swiper, "GotoNextPage");
            // The previous arrow mirrors the next one, at +840 on the right.
            swiper.PrevPageArrow = Player.Build.Button("PrevPageArrow", pageUI.transform, 840, 0, 160, 160).Calls(swiper, "GotoPrevPage");
            // These three buttons get no click target here: SelectZoneUI receives the settings and
            // exit buttons, and the parents button is bound near the end of Build.
            var settingBttn = Player.Build.Button("SettingBttn", pageUI.transform, -860, 440, 160, 160);
            var exitBttn = Player.Build.Button("ExitBttn", pageUI.transform, 860, 440, 160, 160);
            var parentsBttn = Player.Build.Button("ParentsBttn", pageUI.transform, -860, -440, 160, 160);

            var charactersGo = Player.Build.Node("Characters", zonePage.transform, 550, -250, 400, 500);
            var characters = new GameObject[4];
            // Four character animators stacked at the same spot inside one parent, each starting
            // with RandomAnimationCount 3.
            for (int i = 0; i < characters.Length; i++)
            {
                characters[i] = Player.Build.Node("Character" + i, charactersGo.transform, 0, 0, 400, 500, typeof(Animator));
                var animator = characters[i].GetComponent<Animator>();
                animator.SetInteger("RandomAnimationCount", 3);
                // Entering the get-in loop picks one of its variants and an idle blend.
                animator.AddBehaviour("LoopRandomGetin", new RandomAnimation { Parameter = "GetinIndex", MaxValue = 3 });
                animator.AddBehaviour("LoopRandomGetin", new RamdomFloatAnimation { Parameter = "IdleBlend", MaxValue = 2 });
            }

            // The parent question that guards the settings.
            var psqPage = Page("PSQPage", canvas);
            // The question text and the error message start empty; SelectZoneUI receives the
            // error's Animator rather than its label.
            var psqText = Player.Build.Label("PSQText", psqPage.transform, 0, 250, 1200, 150, "", false);
            var psqInput = Player.Build.Input("PSQInput", psqPage.transform, 0, 50, 400, 120);
            var psqBttn = Player.Build.Button("PSQBttn", psqPage.transform, 0, -150, 300, 120, "تایید");
            var psqBack = Player.Build.Button("PSQBackBtton", psqPage.transform, 860, 440, 160, 160);
            var psqError = Player.Build.Label("InvalidPSQError", psqPage.transform, 0, -330, 1200, 100, "", false).gameObject.AddComponent<Animator>();

            var settingPage = Page("SettingMainPage", canvas);
            // Settings take the parent question's place: Back from them skips it.
            settingPage.OverridePrevScreen = true;
            // The music toggle gets no listener here; it is handed to SelectZoneUI as MusicToggle.
            var musicToggle = Player.Build.Node("MusicToggle", settingPage.transform, 0, 300, 160, 160, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            Player.Build.Label("MusicLabel", settingPage.transform, 250, 300, 300, 120, "موسیقی");
            var garderioBttn = Player.Build.Button("GarderioBttn", settingPage.transform, -400, 50, 300, 120, "همکاران");
            var supportBttn = Player.Build.Button("SupportBttn", settingPage.transform, 0, 50, 300, 120, "پشتیبانی");
            var accountBttn = Player.Build.Button("AccountBttn", settingPage.transform, 400, 50, 300, 120, "حساب کاربری");
            var reportBttn = Player.Build.Button("ReportBttn", settingPage.transform, 0, -150, 300, 120, "گزارش");
            var settingBack = Player.Build.Button("SettingBackBttn", settingPage.transform, 860, 440, 160, 160);

            var garderioPage = Page("GarderioPage", canvas);
            var garderioBack = Player.Build.Button("GarderioBackBttn", garderioPage.transform, 860, 440, 160, 160);
            var garderioURL = Player.Build.Button("GarderioURLBttn", garderioPage.transform, -200, 0, 300, 120, "وب سایت");
            var garderioEmail = Player.Build.Button("GarderioEmailBttn", garderioPage.transform, 200, 0, 300, 120, "ایمیل");

            var supportPage = Page("SupportPage", canvas);
            var supportBack = Player.Build.Button("SupportBackBttn", supportPage.transform, 860, 440, 160, 160);
            var supportURL = Player.Build.Button("SupportURLBttn", supportPage.transform, -200, 0, 300, 120, "وب سایت");
            var supportEmail = Player.Build.Button("SupportEmailBttn", supportPage.transform, 200, 0, 300, 120, "ایمیل");

            var accountPage = Page("AccountPage", canvas);
            // Starts empty and reaches SelectZoneUI as PhoneNumber.
            var phoneNumber = Player.Build.Label("PhoneNumber", accountPage.transform, 0, 250, 600, 100, "", false);
            var accountBack = Player.Build.Button("AccountBackBttn", accountPage.transform, 860, 440, 160, 160);
            var logOutBttn = Player.Build.Button("AccountLogOutBttn", accountPage.transform, -200, 0, 300, 120, "خروج از حساب");
            var addChildBttn = Player.Build.Button("AccountAddChildBttn", accountPage.transform, 200, 0, 300, 120, "افزودن کودک");

            var addChildPage = Page("AddChildPage", canvas);
            // Without width and height arguments, the input's size comes from the Input helper's
            // defaults.
            var childName = Player.Build.Input("ChildNameInput", addChildPage.transform, 0, 300);
            var boyToggle = Player.Build.Node("BoyToggle", addChildPage.transform, 0, 130, 120, 120, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            Player.Build.Label("BoyLabel", addChildPage.transform, 200, 130, 200, 120, "پسر");
            // The birth date takes three inputs: year on the left, month in the middle, day on the
            // right.
            var birthYear = Player.Build.Input("BirthYearInput", addChildPage.transform, -350, -50, 300);
            var birthMonth = Player.Build.Input("BirthMonthInput", addChildPage.transform, 0, -50, 300);
            var birthDay = Player.Build.Input("BirthDayInput", addChildPage.transform, 350, -50, 300);
            var addChildOk = Player.Build.Button("AddChildBttn", addChildPage.transform, 0, -250, 300, 120, "ثبت");
            var addChildBack = Player.Build.Button("AddChildBackBttn", addChildPage.transform, 860, 440, 160, 160);

            var logoutPage = Page("LogoutConfirmPage", canvas);
            Player.Build.Label("Message", logoutPage.transform, 0, 200, 1200, 150, "از حساب خارج می شوید؟");
            var logOutYes = Player.Build.Button("LogOutBttn", logoutPage.transform, -200, -100, 300, 120, "بله");
            var logOutNo = Player.Build.Button("LogOutBackBttn", logoutPage.transform, 200, -100, 300, 120, "خیر");

            var reportPage = Page("ReportPage", canvas);
            var reportWeb = Player.Build.Button("ReportWebPageBttn", reportPage.transform, -200, 0, 300, 120, "گزارش در وب");
            var reportRequest = Player.Build.Button("ReportRequestBttn", reportPage.transform, 200, 0, 300, 120, "درخواست گزارش");
            var reportBack = Player.Build.Button("ReportBackBttn", reportPage.transform, 860, 440, 160, 160);

            var exitPage = Page("ExitConfirmationPage", canvas);
            Player.Build.Label("Message", exitPage.transform, 0, 200, 1200, 150, "از بازی خارج می شوید؟");
            var exitYes = Player.Build.Button("ExitYesBttn", exitPage.transform, -200, -100, 300, 120, "بله");
            var exitNo = Player.Build.Button("ExitNoBttn", exitPage.transform, 200, -100, 300, 120, "خیر");

            var tutorial = new GameObject("TutorialTimeline");
            // An eight-second tutorial asset on an inactive object; the manager receives the
            // object, not the director.
            tutorial.AddComponent<PlayableDirector>().playableAsset = new PlayableAsset { name = "SelectZoneTutorial", duration = 8 };
            tutorial.SetActive(false);

            // After the canvas, so the swiper has started before the zone screen steps it.
            var managerGo = new GameObject("SelectZoneManager");
            var manager = managerGo.AddComponent<SelectZoneManager>();
            var ui = managerGo.AddComponent<SelectZoneUI>();
            var signup = managerGo.AddComponent<SignupManager>();

            manager.TutorialTimeline = tutorial;
            manager.Characters = charactersGo;
            manager.musicAudioMixer = Assets.Music;
            // The manager and SelectZoneUI hold the same swiper instance, so a page change made by
            // one is seen by the other.
            manager.pageSwiper = swiper;
            manager.Zones = zones;

            ui.pageSwiper = swiper;
            ui.SelectZoneBG = zoneBG;
            // These four fields are set by name through Set. If a name is misspelt or the field is
            // renamed, GetField returns null and the SetValue call throws while the scene is being
            // built.
            Set(ui, "Zones", zones);
            Set(ui, "ZoneEffect", effects);
            Set(ui, "ZoneLockEffect", lockEffects);
            Set(ui, "CanvasBackground", background);
            ui.PhoneNumber = phoneNumber;
            ui.s_SettingMainPage = settingPage;
            ui.s_GarderioPage = garderioPage;
            ui.s_SupportPage = supportPage;
            ui.s_SelectZonePage = zonePage;
            ui.s_ExitConfirmationPage = exitPage;
            ui.s_AccountPage = accountPage;
            ui.s_LogoutConfirmPage = logoutPage;
            ui.s_ReportPage = reportPage;
            ui.s_PSQPage = psqPage;
            ui.s_AddChildPage = addChildPage;
            ui.SelectZonePageUI = pageUI;
            ui.PSQText = psqText;
            ui.PSQBttn = psqBttn;
            ui.PSQBackBtton = psqBack;
            ui.PSQInput = psqInput;
            ui.InvalidPSQError = psqError;
            ui.SettingBttn = settingBttn;
            ui.ExitBttn = exitBttn;
            ui.MusicToggle = musicToggle;
            ui.GarderioBttn = garderioBttn;
            ui.SupportBttn = supportBttn;
            ui.AccountBttn = accountBttn;
            ui.ReportBttn = reportBttn;
            ui.SettingBackBttn = settingBack;
            ui.GarderioBackBttn = garderioBack;
            ui.GarderioURLBttn = garderioURL;
            ui.GarderioEmailBttn = garderioEmail;
            ui.SupportBackBttn = supportBack;
            ui.SupportURLBttn = supportURL;
            ui.SupportEmailBttn = supportEmail;
            ui.AccountBackBttn = accountBack;
            ui.AccountLogOutBttn = logOutBttn;
            ui.AccountAddChildBttn = addChildBttn;
            ui.AddChildBackBttn = addChildBack;
            ui.AddChildBttn = addChildOk;
            // The two "no" fields take arrays; each receives a single button here.
            ui.LogOutBackBttn = new[] { logOutNo };
            ui.LogOutBttn = logOutYes;
            ui.ReportWebPageBttn = reportWeb;
            ui.ReportBackBttn = reportBack;
            ui.ExitNoBttn = new[] { exitNo };
            ui.ExitYesBttn = exitYes;
            // SelectZoneUI gets the four character objects, while the manager got only their
            // shared parent.
            ui.Characters = characters;

            // SignupManager receives only the add-child inputs; the add-child confirm button went
            // to SelectZoneUI.
            signup.ChildNameInput = childName;
            signup.BoyToggle = boyToggle;
            signup.BirthYearInput = birthYear;
            signup.BirthMonthInput = birthMonth;
            signup.BirthDayInput = birthDay;

            // The parents button goes through the same OnClick as the zones, but passes 7, which
            // lies outside the zone indexes 0 to 5.
            parentsBttn.Calls(manager, "OnClick", 7);
            for (int i = 0; i < ZoneCount; i++)
            {
                // Each zone has two hit areas, the 600 px picture button and the label button
                // below it, and both pass the zone's index: zone 2's picture and label both call
                // OnClick(2).
                Player.Build.Button("Image", zones[i].transform, 0, 50, 600, 600).Calls(manager, "OnClick", i);
                Player.Build.Button("Lable", zones[i].transform, 0, -330, 500, 120).Calls(manager, "OnClick", i);
            }

            // Built last, once the main canvas is complete, because the form's open button must
            // switch that canvas off.
            ReportForm(canvasGo, reportRequest);
        }

        /// <summary>The parents' report form, a canvas of its own that the report page's button opens in place of the zone canvas.</summary>
        static void ReportForm(GameObject selectZoneCanvas, Button open)
        {
            // The report manager lives on its own canvas and holds references to both canvases.
            var canvasGo = Player.Build.Canvas("ReportCanvas");
            var canvas = canvasGo.transform;
            var report = canvasGo.AddComponent<ReportManager>();
            report.ReportCanvas = canvasGo.GetComponent<Canvas>();
            report.SelectZoneCanvase = selectZoneCanvas.GetComponent<Canvas>();
            // The report-request button gets both steps: the report canvas turns on and the zone
            // canvas turns off.
            open.Calls(canvasGo, "SetActive", true).Calls(selectZoneCanvas, "SetActive", false);

            report.ReportModeMenu = Player.Build.Node("ReportModeMenu", canvas, 0, 0, 1920, 1080);
            var mode = report.ReportModeMenu.transform;
            // The mode buttons pass 0 or 1 to SetReportMode; Next then moves on to the parent-info
            // menu.
            Player.Build.Button("CompleteBttn", mode, -200, 250, 300, 120, "کامل").Calls(report, "SetReportMode", 0);
            Player.Build.Button("ZoneByZoneBttn", mode, 200, 250, 300, 120, "منطقه به منطقه").Calls(report, "SetReportMode", 1);
            Player.Build.Button("NextBttn", mode, 0, 50, 300, 120, "بعدی").Calls(report, "NextToParentInfoMenu");
            Player.Build.Button("BackBttn", mode, 860, 440, 160, 160).Calls(report, "BackToSelectZoneMenu");
            Player.Build.Button("GarderioURLBttn", mode, -700, -350, 300, 120, "وب سایت").Calls(report, "OpenGarderioURL");
            Player.Build.Button("GarderioEmailBttn", mode, -350, -350, 300, 120, "ایمیل").Calls(report, "OpenGarderioEmail");
            Player.Build.Button("WebPageBttn", mode, 0, -350, 300, 120, "وب سایت").Calls(report, "OpenDradarelWebPage");
            Player.Build.Button("SupportEmailBttn", mode, 350, -350, 300, 120, "ایمیل").Calls(report, "OpenSupportEmail");
            // A bottom row of five contact buttons, spaced 350 px apart from −700 to 700.
            Player.Build.Button("PhoneBttn", mode, 700, -350, 300, 120, "تلفن").Calls(report, "OpenPhone_Work");

            report.ParentInfoMenu = Player.Build.Node("ParentInfoMenu", canvas, 0, 0, 1920, 1080);
            // Hidden at the start, so only the mode menu shows when the canvas opens.
            report.ParentInfoMenu.SetActive(false);
            var info = report.ParentInfoMenu.transform;
            // Mother on the right (+350) and father on the left (−350); the birth-year lists below
            // keep the same sides.
            report.MotherNameField = Player.Build.Input("MotherNameField", info, 350, 300);
            report.FatherNameField = Player.Build.Input("FatherNameField", info, -350, 300);
            report.EducationField = Player.Build.Input("EducationField", info, 0, 130);
            report.MotherBirthDay = YearList("MotherBirthDay", info, 350, -40);
            report.FatherBirthDay = YearList("FatherBirthDay", info, -350, -40);
            Player.Build.Button("SendBttn", info, 0, -250, 300, 120, "ارسال").Calls(report, "SendReportRequest");
            Player.Build.Button("BackBttn", info, 860, 440, 160, 160).Calls(report, "BackToReportTypeMenu");
            // The whole report canvas starts inactive; in this code, the report-request button is
            // the only thing that turns it on.
            canvasGo.SetActive(false);
        }

        static Dropdown YearList(string name, Transform parent, float x, float y)
        {
            // A 600 by 120 dropdown: captionText is the label Dropdown uses to show the chosen
            // entry, and a second label shows the birth-year placeholder text.
            var dropdown = Player.Build.Node(name, parent, x, y, 600, 120, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
            dropdown.captionText = Player.Build.Label("Label", dropdown.transform, 0, 0, 600, 120, "", false);
            Player.Build.Label("PlaceHolder", dropdown.transform, 0, 0, 600, 120, "سال تولد");
            return dropdown;
        }
    }
}
