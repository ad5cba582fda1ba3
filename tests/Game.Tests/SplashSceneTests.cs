/*
 * Starts the game fresh through Play and checks where start-up leads. A first run stores the
 * question bank and opens ParentScene, while a stored account goes to SelectZone. A newer server
 * version stops at the force-update popup, and having no network and no data shows a popup whose
 * OK retries. A scene change shows the loader's Start! state, then End! once the new scene is
 * loaded.
 */
using System.Linq;
using CleverKid;
using UnityEngine;
using Xunit;

/// <summary>Start-up and scene transitions, played through the Player.</summary>
public class SplashSceneTests
{
    [Fact]
    public void FirstStartStoresTheQuestionBankAndOpensTheParentScene()
    {
        var p = new Play();
        p.Until(() => p.Scene == "ParentScene");
        // 16 question ids across all districts, the same count the version 0 change log gives in
        // WebDataServiceTests.
        Assert.Equal(16, LocalDataService.DBGetLevelsData().Sum(z => z.Districts.Sum(d => d.QIDS.Count)));
        Assert.Single(LocalDataService.DBGetQuestionsByDistrict(4, 9));
        // Zone 5 stays empty here even though the server has a zone 5 question, 500E01.
        Assert.Empty(LocalDataService.DBGetQuestionsByDistrict(5, 0));
        Assert.Equal(2, LocalDataService.GetUser()[0].SubVersion);
        Assert.False(ParentSceneManager.IsLogined);
    }

    [Fact]
    public void StoredAccountGoesToSelectZone()
    {
        var p = new Play(seed: Play.SignedIn);
        p.Until(() => p.Scene == "SelectZone");
        Assert.True(ParentSceneManager.IsLogined);
        Assert.Equal(1, Shared.UserData.UCID);
        Assert.Equal(4, Shared.Zones[0].Districts.Count);
    }

    [Fact]
    public void NewerServerVersionStopsAtTheForceUpdatePopup()
    {
        // The finally block restores version 1, so the other tests see the usual server.
        Bank.Server.AppVersion = 2;
        try
        {
            var p = new Play();
            p.Until(() => p.Sees("Canvas/ForceupdatePopUp"));
            p.Do("wait 2");
            Assert.Equal("Splash", p.Scene);
            // Start-up stopped before the question table was filled.
            Assert.False(LocalDataService.CheckQuestionTable());
            p.Do("click Canvas/ForceupdatePopUp/Update");
            Assert.Contains("[OpenURL] https://studio.example/download-app/", p.Printed);
        }
        finally { Bank.Server.AppVersion = 1; }
    }

    [Fact]
    public void OfflineWithoutDataShowsThePopupWhoseOkTriesAgain()
    {
        var p = new Play(offline: true);
        p.Until(() => p.Sees("Canvas/PopUp"));
        Assert.False(p.Sees("Canvas/MainPage"));
        // The network comes back; OK runs the start-up again.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Both the reachability and the server URL are set before OK, since the click runs
        // start-up again.
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", Bank.Server.BaseUrl);
        p.Do("click Canvas/PopUp/OK");
        Assert.True(p.Sees("Canvas/MainPage"));
        p.Until(() => p.Scene == "ParentScene");
    }

    [Fact]
    public void SceneChangePlaysTheTransitionThenLoadsAndEnds()
    {
        var p = new Play(seed: Play.SignedIn);
        p.Until(() => p.Scene == "SelectZone" && p.Sees("Canvas/SelectZonePage"));
        p.Do("click Canvas/SelectZonePage/SelectZonePageUI/ParentsBttn");
        // Right after the click the loader is in Start!, and the old scene is still current.
        Assert.True(p.Sees("SceneTransition/Loader", "Start!"));
        Assert.Equal("SelectZone", p.Scene);
        p.Until(() => p.Scene == "ParentScene");
        Assert.True(p.Sees("SceneTransition/Loader", "End!"));
        Assert.False(p.Sees("SceneTransition/Loader", "Start!"));
    }
}
