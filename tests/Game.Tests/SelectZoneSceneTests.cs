/*
 * Plays the SelectZone scene: zone locking from stored district passes, the first-time tutorial,
 * and swiping between zones. It also covers the parent question that guards the settings, music
 * saved across starts, logging out, adding a child, the report form and request, and the exit and
 * Escape navigation. Start seeds an account, by default through Play.SignedIn, and waits for
 * Zone0. Passing an earlier Play's Data folder starts a second run on the same stored data.
 * OpenSettings tries each known sum in turn until the settings page shows.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CleverKid;
using Xunit;

/// <summary>The SelectZone scene played through the Player.</summary>
public class SelectZoneSceneTests
{
    const string Zones = "Canvas/SelectZonePage/PageSwiper/", UI = "Canvas/SelectZonePage/SelectZonePageUI/", Settings = "Canvas/SettingMainPage";

    static Play Start(System.Action seed = null, string data = null)
    {
        // A null seed falls back to Play.SignedIn, so a caller that must add no account passes an
        // empty action instead.
        var p = new Play(seed: seed ?? Play.SignedIn, data: data);
        p.Until(() => p.Scene == "SelectZone" && p.Sees(Zones + "Zone0"));
        return p;
    }

    /// <summary>Opens the parent question and answers it as a parent would, one sum after another.</summary>
    static void OpenSettings(Play p)
    {
        p.Do("click " + UI + "SettingBttn");
        // The sums are tried in this order, and the loop stops as soon as the settings show; if
        // none of them works, the assertion fails.
        foreach (var sum in new[] { 35, 22, 12, 17, 47 })
        {
            if (p.Sees(Settings)) break;
            p.Do("type Canvas/PSQPage/PSQInput " + sum);
            p.Do("click Canvas/PSQPage/PSQBttn");
        }
        Assert.True(p.Sees(Settings));
    }

    [Fact]
    public void ZonesLockByPassedDistrictsAndAnOpenZoneOpensItsMap()
    {
        var p = Start(() =>
        {
            LocalDataService.AddUser(new UserAccount { UPID = 1, UCID = 1, TellNumber = "09121234567", FirstTime = true });
            // Districts 0 and 1 of zone 0 are passed: zone 1 is open, zone 2 stays disabled, and
            // the first-time account sees the tutorial.
            LocalDataService.UpdateDistrictPassStates(new List<DistrictPassState> { new DistrictPassState(0, 0, true), new DistrictPassState(0, 1, true) });
        });
        Assert.False(p.Sees(Zones + "Zone1/Image", "disabled"));
        Assert.True(p.Sees(Zones + "Zone2/Image", "disabled"));
        Assert.True(p.Sees("TutorialTimeline", "playing"));
        p.Do("click " + Zones + "Zone0/Image");
        p.Until(() => p.Scene == "SelectDistrict");
        Assert.Equal(0, Shared.SelectedZoneID);
        // Opening a zone's map clears the account's FirstTime flag.
        Assert.False(LocalDataService.GetUser()[0].FirstTime);
    }

    [Fact]
    public void SwipesAndArrowsChangeTheZoneCharacter()
    {
        var p = Start();
        Assert.True(p.Sees("Canvas/SelectZonePage/Characters/Character0"));
        p.Do("press 960 540");
        // A 540-pixel drag to the right shows Character2 and hides Character0.
        p.Do("move 1500 540");
        p.Do("release");
        Assert.True(p.Sees("Canvas/SelectZonePage/Characters/Character2"));
        Assert.False(p.Sees("Canvas/SelectZonePage/Characters/Character0"));
        // The Next arrow then shows Character1, with Zone2 centred once a second has passed.
        p.Do("click " + UI + "NextPageArrow");
        p.Do("wait 1");
        Assert.True(p.Sees("Canvas/SelectZonePage/Characters/Character1"));
        Assert.True(p.Sees(Zones + "Zone2", "(960,540"));
    }

    [Fact]
    public void ParentQuestionGuardsTheSettings()
    {
        var p = Start();
        p.Do("click " + UI + "SettingBttn");
        // An answer too large for an int shows the error and keeps the settings closed.
        p.Do("type Canvas/PSQPage/PSQInput 99999999999");
        p.Do("click Canvas/PSQPage/PSQBttn");
        Assert.True(p.Sees("Canvas/PSQPage/InvalidPSQError", "Start!"));
        Assert.False(p.Sees(Settings));
        OpenSettings(p);
    }

    [Fact]
    public void MusicOffIsSavedWhenSettingsCloseAndReadBackAtTheNextStart()
    {
        var p = Start();
        OpenSettings(p);
        p.Do("click " + Settings + "/MusicToggle");
        // Music off sets the mixer's MusicVol to -80.
        Assert.Contains("mixer Music MusicVol=-80", p.Show());
        p.Do("click " + Settings + "/SettingBackBttn");
        // The second start reuses the first run's data folder with an empty seed, so it reads the
        // saved setting and the stored account as they are.
        var again = Start(() => { }, p.Data);
        Assert.False(Shared.Music);
        Assert.Contains("mixer Music MusicVol=-80", again.Show());
    }

    [Fact]
    public void LogOutEndsInParentSceneWithNoStoredAccount()
    {
        var p = Start();
        OpenSettings(p);
        p.Do("click " + Settings + "/AccountBttn");
        p.Do("click Canvas/AccountPage/AccountLogOutBttn");
        p.Do("click Canvas/LogoutConfirmPage/LogOutBttn");
        p.Until(() => p.Scene == "ParentScene");
        // After logging out, no stored account has a positive UCID, and Shared.UserData is back to
        // UCID -1.
        Assert.DoesNotContain(LocalDataService.GetUser(), u => u.UCID > 0);
        Assert.Equal(-1, Shared.UserData.UCID);
    }

    [Fact]
    public void AddChildMakesTheNewChildTheCurrentUser()
    {
        var p = Start();
        OpenSettings(p);
        p.Do("click " + Settings + "/AccountBttn");
        p.Do("click Canvas/AccountPage/AccountAddChildBttn");
        p.Do("type Canvas/AddChildPage/ChildNameInput علی");
        p.Do("type Canvas/AddChildPage/BirthYearInput 1397");
        p.Do("type Canvas/AddChildPage/BirthMonthInput 5");
        p.Do("type Canvas/AddChildPage/BirthDayInput 20");
        p.Do("click Canvas/AddChildPage/AddChildBttn");
        // The new child gets a UCID above 1 under the same parent UPID 1.
        p.Until(() => Shared.UserData.UCID > 1);
        Assert.Equal(1, Shared.UserData.UPID);
        // Year 1397, month 5, day 20 is read on the Persian calendar and stored as the matching
        // DateTime.
        Assert.Equal(new PersianCalendar().ToDateTime(1397, 5, 20, 0, 0, 0, 0), Shared.UserData.BirthDate);
    }

    [Fact]
    public void ReportFormChecksAndTheReportRequestReachesTheServer()
    {
        var p = Start();
        OpenSettings(p);
        p.Do("click " + Settings + "/ReportBttn");
        p.Do("click Canvas/ReportPage/ReportRequestBttn");
        p.Do("click ReportCanvas/ReportModeMenu/NextBttn");
        // Mother's birthday dropdown has 101 entries and shows "-" before a choice.
        Assert.True(p.Sees("ReportCanvas/ParentInfoMenu/MotherBirthDay", "dropdown=101 \"-\""));
        p.Do("type ReportCanvas/ParentInfoMenu/FatherNameField علی");
        p.Do("click ReportCanvas/ParentInfoMenu/SendBttn");
        // Sending with fields missing logs the first empty field, MotherNameField, and not the
        // filled FatherNameField.
        Assert.Contains("Empty input on : MotherNameField", p.Log.ToString());
        Assert.DoesNotContain("FatherNameField", p.Log.ToString());

        // Nothing on the page calls the game's request: it is made as the game makes it.
        Shared.DataService.StartCoroutine(Shared.DataService.SendReportRequest(1, "مریم", "علی", "", "", "", 0, 1, 1, 1360, 1355));
        p.Until(() => Shared.DataService.SendReportRequestResult);
        // The father's birth year 1355 reaches the server as 1355-01-01.
        Assert.Contains(Bank.Server.ReportRequests, r => r["UPID"] == "1" && r["NameMother"] == "مریم" && r["BirthDateFatehr"] == "1355-01-01");
    }

    [Fact]
    public void ExitQuitsAndBackReturnsToThePreviousPage()
    {
        var p = Start();
        p.Do("click " + UI + "ExitBttn");
        // No on the exit prompt returns to the zone page.
        p.Do("click Canvas/ExitConfirmationPage/ExitNoBttn");
        Assert.True(p.Sees(UI + "ExitBttn"));

        // Leaving the settings by their own Back button leaves no way back into them.
        OpenSettings(p);
        p.Do("click " + Settings + "/SettingBackBttn");
        // After the settings' own Back button, Escape does not bring the settings back.
        p.Do("key Escape");
        Assert.False(p.Sees(Settings));

        p.Do("click " + UI + "SettingBttn");
        p.Do("click Canvas/PSQPage/PSQInput");
        // With the input clicked, the first Escape leaves PSQPage open; only a second Escape
        // returns to the zone page.
        p.Do("key Escape");
        Assert.True(p.Sees("Canvas/PSQPage"));
        p.Do("key Escape");
        Assert.True(p.Sees(UI + "ExitBttn"));

        p.Do("click " + UI + "ExitBttn");
        p.Do("click Canvas/ExitConfirmationPage/ExitYesBttn");
        // Yes on the exit prompt makes the host report that the game has quit.
        Assert.True(p.Host.HasQuit);
    }
}
