/*
 * Plays the ParentScene through Play: the intro pages, the gate sum question, the terms,
 * phone-number entry, sign-up and the activation-code page. Each test checks the dialogs, texts
 * and page changes along the way. The helpers build on one another: Open waits for the intro,
 * AtTellPage reads which gate question is shown, answers it and accepts the terms, SignIn types a
 * number and waits for the page expected next, and CountsDown checks the activation timer.
 * Expected Persian texts go through PersianFixer.FixText first, so they match the shaped glyphs
 * the labels hold. Tests that stop Bank.Server start it again in a finally block, so later tests
 * still reach it.
 */
using System;
using System.Linq;
using UnityPersianSupport;
using Xunit;

/// <summary>The ParentScene, played through the Player against the server stand-in.</summary>
public class ParentSceneTests
{
    /// <summary>
    /// A number Bank.Server already has an account for: signing in with it leads to ActivationPage,
    /// while a random 0935 number leads to SignUpPage.
    /// </summary>
    const string Known = "09121234567";
    /// <summary>
    /// Each gate question paired with the sum that answers it; Answer finds the one on screen by
    /// its shaped, reversed text.
    /// </summary>
    static readonly (string question, string sum)[] Sums =
    {
        ("جمع عدد بیست با پانزده", "35"), ("جمع عدد هشت با چهارده", "22"), ("جمع عدد سه با نه", "12"),
        ("جمع عدد یازده با شش", "17"), ("جمع عدد چهل با هفت", "47"),
    };

    static string Fixed(string text) => PersianFixer.FixText(text);

    static Play Open()
    {
        var p = new Play();
        p.Until(() => p.Sees("Canvas/IntroPage"));
        return p;
    }

    /// <summary>The sum of the gate question on the screen: one line, words right to left, each shaped.</summary>
    static string Answer(Play p) => Sums.Single(s =>
        p.Sees("Canvas/SQPage/Question", "text=\"" + string.Join(" ", Enumerable.Reverse(s.question.Split(' ')).Select(Fixed)) + "\"")).sum;

    static Play AtTellPage()
    {
        var p = Open();
        // From the intro, the right sum and Check open the terms. End jumps to their last step,
        // and Accept appears only once that step shows, so the test waits for it before clicking.
        p.Do("click Canvas/IntroPage/Next");
        p.Do("type Canvas/SQPage/Answer " + Answer(p));
        p.Do("click Canvas/SQPage/Check");
        p.Do("click Canvas/TOSPage/End");
        p.Until(() => p.Sees("Canvas/TOSPage/Accept"));
        p.Do("click Canvas/TOSPage/Accept");
        return p;
    }

    static void SignIn(Play p, string number, string page)
    {
        // The caller names the page the number should lead to, so the same helper covers sign-in,
        // sign-up and the error popup.
        p.Do("type Canvas/TellNumberPage/TellInput " + number);
        p.Do("click Canvas/TellNumberPage/Next");
        p.Until(() => p.Sees("Canvas/" + page));
    }

    /// <summary>The code page's countdown runs from 02:00 with Resend disabled.</summary>
    static void CountsDown(Play p)
    {
        p.Until(() => p.Sees("Canvas/ActivationPage/TimerText", "\"02:00\"") && p.Sees("Canvas/ActivationPage/Resend", "button(disabled)"));
        // Waiting for 01:59 shows the timer is counting down, not just set to 02:00.
        p.Until(() => p.Sees("Canvas/ActivationPage/TimerText", "\"01:59\""));
    }

    [Fact]
    public void GateOpensTheTermsOnTheRightSumOnly()
    {
        var p = Open();
        p.Do("click Canvas/IntroPage/Next");
        var sum = Answer(p);
        // Check with an empty answer shows the prompt dialog rather than the wrong-answer text.
        p.Do("click Canvas/SQPage/Check");
        Assert.True(p.Sees("Canvas/InvalidParentQuestionDialog", "Start!"));
        Assert.True(p.Sees("Canvas/InvalidParentQuestionDialog/Text", Fixed("برای ورود پاسخ سوال را وارد کنید")));
        // A wrong answer, too large for an int.
        p.Do("type Canvas/SQPage/Answer 99999999999");
        p.Do("click Canvas/SQPage/Check");
        Assert.True(p.Sees("Canvas/InvalidParentQuestionDialog/Text", Fixed("پاسخ صحیح نمی باشد")));
        // A wrong answer keeps the gate page open, so the right sum can be typed next.
        Assert.True(p.Sees("Canvas/SQPage"));
        p.Do("type Canvas/SQPage/Answer " + sum);
        p.Do("click Canvas/SQPage/Check");
        Assert.True(p.Sees("Canvas/TOSPage"));
    }

    [Fact]
    public void TermsStepToAcceptAndRestartWhenReopened()
    {
        var p = AtTellPage();
        p.Do("click Canvas/TellNumberPage/TOS");
        // The terms reopen from TellNumberPage with the scrollbar back at 1, even after End was
        // used on the first visit.
        Assert.True(p.Sees("Canvas/TOSPage/Scrollbar", "scrollbar=1"));
        // It takes five Next clicks, each given 0.6 s of game time, to reach the last step; Accept
        // stays hidden on every earlier step, and Next is gone on the last.
        for (int i = 0; i < 5; i++)
        {
            Assert.False(p.Sees("Canvas/TOSPage/Accept"));
            p.Do("click Canvas/TOSPage/Next");
            p.Do("wait 0.6");
        }
        Assert.True(p.Sees("Canvas/TOSPage/Accept"));
        Assert.False(p.Sees("Canvas/TOSPage/Next"));
        p.Do("click Canvas/TOSPage/Accept");
        Assert.True(p.Sees("Canvas/TellNumberPage"));
    }

    [Fact]
    public void PhoneSignInTakesEachBranch()
    {
        var p = AtTellPage();
        // Three input branches come first: an empty number, a short number, then a valid number
        // while the server is down, which leads to the connection-error popup.
        p.Do("click Canvas/TellNumberPage/Next");
        Assert.True(p.Sees("Canvas/InvalidPhoneNumberDialog", "Start!"));
        Assert.True(p.Sees("Canvas/InvalidPhoneNumberDialog/Text", Fixed("لطفا شماره تلفن خود را وارد کنید")));
        p.Do("type Canvas/TellNumberPage/TellInput 0912123");
        p.Do("click Canvas/TellNumberPage/Next");
        Assert.True(p.Sees("Canvas/InvalidPhoneNumberDialog/Text", Fixed("شماره تلفن نامعتبر است")));
        Bank.Server.Stop();
        try { SignIn(p, Known, "ErrorPopup"); }
        finally { Bank.Server.Start(); }
        Assert.True(p.Sees("Canvas/ErrorPopup/Text", Fixed("خطا در اتصال به سرور!")));
        p.Do("click Canvas/ErrorPopup/Back");
        // Next(1000000, 9999999) gives seven digits, so the number has eleven digits in all and is
        // very unlikely to have an account.
        SignIn(p, "0935" + new Random().Next(1000000, 9999999), "SignUpPage");
        // Escape leaves SignUpPage for the number page, where the known number then opens
        // ActivationPage.
        p.Do("key Escape");
        SignIn(p, Known, "ActivationPage");
        CountsDown(p);
    }

    [Fact]
    public void SignUpCreatesTheAccountAndCountsDown()
    {
        var p = AtTellPage();
        var number = "0935" + new Random().Next(1000000, 9999999);
        SignIn(p, number, "SignUpPage");
        p.Do("type Canvas/SignUpPage/ChildNameInput علی");
        p.Do("click Canvas/SignUpPage/BoyToggle");
        p.Do("type Canvas/SignUpPage/BirthYearInput 1398");
        p.Do("type Canvas/SignUpPage/BirthMonthInput 5");
        p.Do("type Canvas/SignUpPage/BirthDayInput 10");
        p.Do("click Canvas/SignUpPage/SignUp");
        p.Until(() => p.Sees("Canvas/ActivationPage"));
        // Reaching ActivationPage after sign-up means Bank.Server has issued a code for the new
        // number, and the child's name is kept in Shared.UserData.
        Assert.NotNull(Bank.Server.LastCode(number));
        Assert.Equal("علی", CleverKid.Shared.UserData.ChildName);
        CountsDown(p);
    }

    [Fact]
    public void OnlyTheIssuedCodeSignsInAndLeadsOn()
    {
        var p = AtTellPage();
        SignIn(p, Known, "ActivationPage");
        p.Do("click Canvas/ActivationPage/Next");
        Assert.True(p.Sees("Canvas/InvalidActivationCodeDialog/Text", Fixed("لطفا کد ارسال شده را وارد نمایید")));
        // Each dialog is allowed to leave its Start! state before the next check, so the later
        // Start! test sees a new showing.
        p.Until(() => !p.Sees("Canvas/InvalidActivationCodeDialog", "Start!"));
        var code = Bank.Server.LastCode(Known);
        // Picks whichever of 11111 and 22222 differs from the issued code, so this attempt is
        // always wrong.
        p.Do("type Canvas/ActivationPage/ActivationCodeInput " + (code == "11111" ? "22222" : "11111"));
        p.Do("click Canvas/ActivationPage/Next");
        p.Until(() => p.Sees("Canvas/InvalidActivationCodeDialog", "Start!"));
        Assert.True(p.Sees("Canvas/InvalidActivationCodeDialog/Text", Fixed("کد وارد شده صحیح نمی باشد")));
        // A rejected code stores no account for the number.
        Assert.DoesNotContain(LocalDataService.GetUser(), u => u.TellNumber == Known);
        p.Until(() => !p.Sees("Canvas/InvalidActivationCodeDialog", "Start!"));
        // A four-digit code is rejected too.
        p.Do("type Canvas/ActivationPage/ActivationCodeInput 1234");
        p.Do("click Canvas/ActivationPage/Next");
        Assert.True(p.Sees("Canvas/InvalidActivationCodeDialog", "Start!"));
        p.Do("type Canvas/ActivationPage/ActivationCodeInput " + code);
        p.Do("click Canvas/ActivationPage/Next");
        p.Until(() => p.Sees("Canvas/LoginPopup"));
        // Only the issued code stores the account; Continue on the popup then leads to SelectZone.
        Assert.Equal(Known, LocalDataService.GetUser().Single().TellNumber);
        p.Do("click Canvas/LoginPopup/Continue");
        p.Until(() => p.Scene == "SelectZone");
    }

    [Fact]
    public void ResendWaitsForTheCountdownAndChangeNumberGoesBack()
    {
        var p = AtTellPage();
        SignIn(p, Known, "ActivationPage");
        // The limit is raised to 125 s because the countdown runs 120 s from 02:00, more than the
        // default 60.
        p.Until(() => p.Sees("Canvas/ActivationPage/TimerText", "\"00:00\""), 125);
        Assert.False(p.Sees("Canvas/ActivationPage/Resend", "disabled"));
        p.Do("click Canvas/ActivationPage/Resend");
        CountsDown(p);
        p.Do("click Canvas/ActivationPage/ChangePhoneNumber");
        p.Do("click Canvas/ChangePhoneNumberDialog/Yes");
        Assert.True(p.Sees("Canvas/TellNumberPage"));
    }

    [Fact]
    public void IntroAdvancesByItselfAndByArrowAndDrag()
    {
        var p = Open();
        Assert.True(p.Sees("Canvas/IntroPage/Pointer1", "On:"));
        // The intro moves to page 2 on its own within 5.5 s; the arrow then moves it to page 3.
        p.Until(() => p.Sees("Canvas/IntroPage/Pointer2", "On:"), 5.5f);
        p.Do("click Canvas/IntroPage/NextArrow");
        Assert.True(p.Sees("Canvas/IntroPage/Pointer3", "On:"));
        p.Do("wait 1.5");
        // Dragging page 3 toward the back arrow turns Pointer1 on and Pointer3 off.
        p.Do("drag Canvas/IntroPage/Swiper/Page3 Canvas/IntroPage/PrevArrow");
        Assert.True(p.Sees("Canvas/IntroPage/Pointer1", "On:"));
        Assert.True(p.Sees("Canvas/IntroPage/Pointer3", "Off:"));
    }

    [Fact]
    public void KeyboardWritesIntoTheLiftedFieldAndCloses()
    {
        var p = AtTellPage();
        // Clicking the field shows the on-screen keyboard and lifts the field from y 390 to 590.
        p.Do("click Canvas/TellNumberPage/TellInput");
        Assert.True(p.Sees("Canvas/Keyboard", "Shown:"));
        Assert.True(p.Sees("Canvas/TellNumberPage/TellInput", "(960,590 "));
        foreach (var key in new[] { "0", "9", "1", "BackSpace" }) p.Do("click Canvas/Keyboard/" + key);
        // 0, 9, 1 then BackSpace leaves "09", both in the input's value and in its shaped text.
        Assert.True(p.Sees("Canvas/TellNumberPage/TellInput", "input=\"09\""));
        Assert.True(p.Sees("Canvas/TellNumberPage/TellInput/Text", Fixed("09")));
        p.Do("click Canvas/Keyboard/Submit");
        Assert.True(p.Sees("Canvas/Keyboard", "Hidden:"));
        Assert.True(p.Sees("Canvas/TellNumberPage/TellInput", "(960,390 "));
        p.Do("click Canvas/TellNumberPage/TellInput");
        // Escape hides the keyboard and lowers the field, just as Submit does.
        p.Do("key Escape");
        Assert.True(p.Sees("Canvas/Keyboard", "Hidden:"));
        Assert.True(p.Sees("Canvas/TellNumberPage/TellInput", "(960,390 "));
    }
}
