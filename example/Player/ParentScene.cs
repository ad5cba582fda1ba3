// The Player: the ParentScene — intro swiper, parent gate, terms, phone sign-in, child sign-up, activation code, and the on-screen keyboard.
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    static class ParentScene
    {
        public static void Build()
        {
            // The event system is a root of its own beside the canvas and the manager.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            // The canvas is named "Canvas", so every path to this scene's UI starts with
            // "Canvas/".
            var canvas = Player.Build.Canvas("Canvas").transform;
            var manager = new GameObject("ParentSceneManager");
            // The three scripts share one object; the buttons below are bound to them by method
            // name with Calls, as the editor would save them.
            var psm = manager.AddComponent<ParentSceneManager>();
            var ui = manager.AddComponent<ParentSceneUIController>();
            var signup = manager.AddComponent<SignupManager>();

            // Pages, shown one at a time by the UI controller (the intro first).
            UIScreen Page(string name, bool active = false) => Player.Build.Page(name, canvas, active).AddComponent<UIScreen>();
            // Only the intro page starts active; every other page starts hidden.
            ui.IntroPage = Page("IntroPage", true);
            ui.SQPage = Page("SQPage");
            ui.TOSPage = Page("TOSPage");
            ui.TOSPage.OverridePrevScreen = true;
            ui.TellNumberPage = Page("TellNumberPage");
            ui.SignUpPage = Page("SignUpPage");
            ui.ActivationPage = Page("ActivationPage");
            ui.ChangePhoneNumberDialog = Page("ChangePhoneNumberDialog");
            ui.ExitPage = Page("ExitPage");
            ui.LoginPopup = Page("LoginPopup");
            ui.ErrorPopup = Page("ErrorPopup");

            // The on-screen keyboard: hidden below the screen until a field that uses it is selected.
            var keyboardGo = Player.Build.Node("Keyboard", canvas, 0, -790, Screen.width, 480, typeof(KeyboardController), typeof(Animator));
            keyboardGo.SetActive(false);
            var keyboard = keyboardGo.GetComponent<KeyboardController>();
            // Show and Hide move the animator to Shown and Hidden, whose Slide sets the keyboard's
            // height on entry: at -300 on a 1080-pixel screen its centre is 240 pixels from the
            // bottom, so its 480-pixel height reaches exactly to the bottom edge; at -790 its
            // centre is 250 pixels below the screen, where taps are refused.
            var slide = keyboardGo.GetComponent<Animator>();
            slide.AddTransition("Show", "Shown");
            slide.AddTransition("Hide", "Hidden");
            slide.AddBehaviour("Shown", new Slide { y = -300 });
            slide.AddBehaviour("Hidden", new Slide { y = -790 });
            // Twelve keys: ten digits, then the backspace key and the submit key.
            string[] keys = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "BackSpace", "Submit" };
            for (int i = 0; i < keys.Length; i++)
            {
                // A grid of four columns: x is -390 plus 260 per column and y is 150 less 150 per
                // row, so key 5 (the digit "6") sits at (-130, 0) and submit at (390, -150).
                var key = Player.Build.Button(keys[i], keyboardGo.transform, -390 + i % 4 * 260, 150 - i / 4 * 150, 240, 130, i < 10 ? keys[i] : i == 10 ? "حذف" : "تایید");
                // Each digit key passes its own digit to WriteText; the submit button is only
                // handed to the keyboard, with no call bound to it here.
                if (i < 10) key.Calls(keyboard, "WriteText", keys[i]);
                else if (i == 10) key.Calls(keyboard, "BackSpace");
                else keyboard.SubmitButton = key;
            }
            // A field typed through the on-screen keyboard: its CustomKeyboard is linked to the
            // keyboard and to the field's text label; topY goes into the controller's TopPosition
            // together with the field's own x.
            InputField KeyField(string name, Transform page, float x, float y, float w, float topY)
            {
                var go = Player.Build.Node(name, page, x, y, w, 120, typeof(Image), typeof(CustomKeyboard));
                var custom = go.GetComponent<CustomKeyboard>();
                custom.keyboard = keyboard;
                custom.inputFieldText = Player.Build.Label("Text", go.transform, 0, 0, w, 120, "", false);
                go.GetComponent<InputFieldController>().TopPosition = new Vector2(x, topY);
                return go.GetComponent<InputField>();
            }

            // Intro: the swiper (RTL: the next page comes in from the left), its page pointers and arrows.
            var intro = ui.IntroPage.transform;
            var swiper = Player.Build.Node("Swiper", intro, 0, 0, Screen.width, Screen.height, typeof(ParentScenePanelManager)).GetComponent<ParentScenePanelManager>();
            // A non-public field of the base swiper is set by reflection to one screen width;
            // GetField returns null if no such field exists, so this line then throws.
            typeof(PageSwiperAuto).GetField("pagesDist", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(swiper, (float)Screen.width);
            swiper.InfinitLoop = true;
            // Three blank pictures named Intro1 to Intro3 stand as the swiper's pages.
            for (int i = 1; i <= 3; i++) Player.Build.Image("Page" + i, swiper.transform, 0, 0, 1400, 700, Assets.Sprite("Intro" + i, 1400, 700));
            swiper.Pointers = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // The pointers run right to left at x 60, 0 and -60, and each gets an animator
                // that Start turns On and End turns Off.
                var pointer = Player.Build.Animator(swiper.Pointers[i] = Player.Build.Node("Pointer" + (i + 1), intro, 60 - i * 60, -320, 40, 40));
                pointer.AddTransition("Start", "On");
                pointer.AddTransition("End", "Off");
            }
            // The next arrow sits on the left and the previous arrow on the right, matching the
            // right-to-left swiper.
            swiper.NextPageArrow = Player.Build.Button("NextArrow", intro, -830, 0, 160, 160).Calls(swiper, "GotoNextPage");
            swiper.PrevPageArrow = Player.Build.Button("PrevArrow", intro, 830, 0, 160, 160).Calls(swiper, "GotoPrevPage");
            Player.Build.Button("Next", intro, 0, -440, 400, 120, "ورود والدین").Calls(ui, "SwitchScreens", ui.SQPage);
            Player.Build.Button("Exit", intro, -760, -440, 300, 120, "خروج").Calls(ui, "SwitchScreens", ui.ExitPage);

            // Parent gate: a sum question in Persian.
            var sq = ui.SQPage.transform;
            psm.ParentSQText = Player.Build.Label("Question", sq, 0, 250, 1200, 150, "", false);
            // The answer field itself is passed to CheckParentSQ as the call's argument.
            var answer = KeyField("Answer", sq, 0, -150, 600, 50);
            Player.Build.Button("Check", sq, 0, -350, 300, 120, "تایید").Calls(psm, "CheckParentSQ", answer);

            // Terms: Next scrolls a step, End to the end; Accept shows near the end.
            var terms = ui.TOSPage.gameObject.AddComponent<TermsAndConditions>();
            // Next and Accept share one position, so Accept starts hidden and the two never
            // overlap.
            terms.scrollBar = Player.Build.Node("Scrollbar", ui.TOSPage.transform, 880, 50, 40, 900, typeof(Scrollbar)).GetComponent<Scrollbar>();
            terms.NextButton = Player.Build.Button("Next", ui.TOSPage.transform, 0, -440, 300, 120, "بعدی").Calls(terms, "nextStep");
            terms.AcceptButton = Player.Build.Button("Accept", ui.TOSPage.transform, 0, -440, 300, 120, "قبول").Calls(ui, "SwitchScreens", ui.TellNumberPage);
            terms.AcceptButton.gameObject.SetActive(false);
            Player.Build.Button("End", ui.TOSPage.transform, -500, -440, 300, 120, "پایان").Calls(terms, "moveToEnd");

            // Phone number.
            var tell = ui.TellNumberPage.transform;
            ui.TellInput = KeyField("TellInput", tell, 0, -150, 600, 50);
            ui.TellPageNextBttn = Player.Build.Button("Next", tell, 0, -350, 300, 120, "ارسال");
            ui.TOSBttn = Player.Build.Button("TOS", tell, -500, -350, 300, 120, "قوانین");

            // Child sign-up: name (the phone's keyboard), boy or not, birth date in the Persian calendar.
            var form = ui.SignUpPage.transform;
            // The name uses an ordinary input field, not the on-screen digit keyboard.
            signup.ChildNameInput = Player.Build.Input("ChildNameInput", form, 0, 300);
            signup.BoyToggle = Player.Build.Node("BoyToggle", form, 0, 150, 300, 100, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            Player.Build.Label("Text", signup.BoyToggle.transform, 0, 0, 300, 100, "پسر");
            // Year, month and day are laid out right to left at x 350, 0 and -350.
            signup.BirthYearInput = KeyField("BirthYearInput", form, 350, -150, 300, 0);
            signup.BirthMonthInput = KeyField("BirthMonthInput", form, 0, -150, 300, 0);
            signup.BirthDayInput = KeyField("BirthDayInput", form, -350, -150, 300, 0);
            ui.SignupBttn = Player.Build.Button("SignUp", form, 0, -350, 300, 120, "ثبت نام");

            // Activation code with its resend countdown.
            var activation = ui.ActivationPage.transform;
            ui.TimerText = Player.Build.Label("TimerText", activation, 0, 250, 300, 100, "", false);
            // The number the code was sent to, as the phone page shows it.
            Player.Build.Label("PhoneNumber", activation, 0, 380, 600, 100, "", false).gameObject.AddComponent<TextEqual>().targetText = ui.TellInput.GetComponent<CustomKeyboard>().inputFieldText;
            ui.ActivationCodeInput = KeyField("ActivationCodeInput", activation, 0, -150, 600, 50);
            ui.ActivationNextBttn = Player.Build.Button("Next", activation, 0, -350, 300, 120, "تایید");
            // One button object serves both the UI controller and the manager.
            ui.ResendActiveCodeBttn = psm.ResendButton = Player.Build.Button("Resend", activation, -450, -350, 300, 120, "ارسال مجدد");
            ui.ChangePhoneNumBttn = Player.Build.Button("ChangePhoneNumber", activation, 450, -350, 300, 120, "تغییر شماره");

            var change = ui.ChangePhoneNumberDialog.transform;
            Player.Build.Label("Message", change, 0, 100, 1200, 200, "شماره تلفن را تغییر می دهید؟");
            Player.Build.Button("Yes", change, -200, -150, 300, 120, "بله").Calls(psm, "ChangePhoneNumber");
            // Both "No" buttons here and on the exit page go back through GoToPrevScreen.
            Player.Build.Button("No", change, 200, -150, 300, 120, "خیر").Calls(ui, "GoToPrevScreen");

            var exit = ui.ExitPage.transform;
            Player.Build.Label("Message", exit, 0, 100, 1200, 200, "از بازی خارج می شوید؟");
            Player.Build.Button("Yes", exit, -200, -150, 300, 120, "بله").Calls(psm, "QuitGame");
            Player.Build.Button("No", exit, 200, -150, 300, 120, "خیر").Calls(ui, "GoToPrevScreen");

            Player.Build.Label("Message", ui.LoginPopup.transform, 0, 100, 1200, 200, "ورود با موفقیت انجام شد");
            Player.Build.Button("Continue", ui.LoginPopup.transform, 0, -150, 300, 120, "ادامه").Calls(psm, "HidePopup");

            Player.Build.Label("Text", ui.ErrorPopup.transform, 0, 100, 1200, 200, "", false);
            Player.Build.Button("Back", ui.ErrorPopup.transform, 0, -150, 300, 120, "بازگشت").Calls(ui, "GoToPrevScreen");

            // Invalid-input dialogs: the "Start" clip pops one in with its text and out again after 3 s.
            Animator Dialog(string name, string text)
            {
                // Dialogs are children of the canvas made after the pages, so they come later in
                // the sibling order and draw over them.
                var dialog = Player.Build.Node(name, canvas, 0, 420, 1200, 150, typeof(Animator)).GetComponent<Animator>();
                // A dialog made with empty text gets no Persian shaping on its label.
                Player.Build.Label("Text", dialog.transform, 0, 0, 1200, 150, text, text != "");
                dialog.AddClipEvent("Start", 3, null);
                return dialog;
            }
            psm.InvalidPhoneNumberDialog = Dialog("InvalidPhoneNumberDialog", "");
            psm.InvalidActivationCodeDialog = Dialog("InvalidActivationCodeDialog", "کد وارد شده صحیح نمی باشد");
            psm.InvalidParentQuestionDialog = Dialog("InvalidParentQuestionDialog", "");

            // The loading indicator is an animator that Start moves to Shown and End to Hidden.
            psm.Loading = Player.Build.Animator(Player.Build.Node("Loading", canvas, 0, 0, 200, 200));
            psm.Loading.AddTransition("Start", "Shown");
            psm.Loading.AddTransition("End", "Hidden");
        }
    }
}
