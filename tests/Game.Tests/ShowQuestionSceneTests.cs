/*
 * Plays the ShowQuestion scene through the Play harness, mostly one question type per test. Open
 * seeds a signed-in player, copies the bank's downloaded files, opens a district and waits for the
 * scene. Each test then acts through Tap, Drag or Trace, and each of these passes every target
 * through Ready first. Tests end by checking the scene the game moves to, a district's pass state,
 * or the answer log that Stored polls for. The fail counts given to Stored are the scores each
 * question type must produce for the exact sequence of inputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CleverKid;
using UnityEngine;
using Xunit;

public class ShowQuestionSceneTests
{
    /// <summary>A signed-in player whose district's files are downloaded, opened as SelectDistrict opens it.
    /// With a question id, that bank question alone makes up the zone's last district, 4. A passed district is marked so before.</summary>
    static Play Open(int zid, int did, string only = null, Action seed = null, int passed = -1)
    {
        // The seed callback runs inside Play's start-up, so the copied files and database rows are
        // in place before the loader wait below returns.
        var p = new Play(seed: () =>
        {
            Play.SignedIn();
            var from = Path.Combine(Bank.Data, "resources");
            foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Substring(from.Length) keeps the leading separator, so a file at resources/x/y
                // is copied to persistentDataPath/x/y by plain concatenation.
                var to = Application.persistentDataPath + f.Substring(from.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                // File.Copy without overwrite throws if the target already exists, so seeding
                // relies on the data path not yet holding these files.
                File.Copy(f, to);
            }
            if (only != null)
            {
                // First throws when the bank has no question with that id, which stops the test at
                // once.
                var q = Bank.Questions().First(x => x.OriginalID == only);
                // The copy's QID is raised by 1000, so it differs from the bank's own row; for
                // example 102 becomes 1102. DID 4 and Arrange 1 place it in district 4 as its
                // first question.
                q.QID += 1000; q.DID = 4; q.Arrange = 1;
                LocalDataService.DBAddQuestions(new List<Question> { q });
            }
            seed?.Invoke();
        });
        // The loader showing End! marks the end of start-up; progress and selection are only set
        // after that.
        p.Until(() => p.Sees("SceneTransition/Loader", "End!"));
        // Asserted here so that a failed progress write stops the test at this point, not later as
        // an unexplained scene state.
        Assert.True(LocalDataService.DBUpdateProgress(zid, did));
        Shared.SelectedZoneID = zid;
        // passed defaults to -1, which leaves every district unmarked; otherwise the pass is
        // stored before the scene loads.
        if (passed >= 0) LocalDataService.DBSetDistrictPass(zid, passed);
        Shared.SelectedDistrictID = did;
        // Count - 1, for example 3 for zone 0, which SplashSceneTests expects to hold four
        // districts.
        Shared.LastDistrictIndex = Shared.Zones[zid].Districts.Count - 1;
        Shared.SceneLoader.Load("ShowQuestion");
        p.Until(() => p.Scene == "ShowQuestion");
        return p;
    }

    /// <summary>Waits until the object under the Canvas is up and the guide is silent (no guard).</summary>
    static void Ready(Play p, string path)
    {
        p.Until(() => p.Sees("Canvas/" + path));
        // The short pause gives a guard the chance to appear before its absence is checked, so a
        // guard that has not shown yet is not mistaken for a silent guide.
        p.Do("wait 0.1");
        p.Until(() => !p.Sees("Canvas/Gaurd"));
    }

    static void Tap(Play p, params string[] paths)
    {
        foreach (var path in paths)
        {
            Ready(p, path);
            // Do reports problems as text, so any reply other than the empty string fails the tap.
            Assert.Equal("", p.Do("click Canvas/" + path));
        }
    }

    static void Drag(Play p, string from, string to)
    {
        Ready(p, from);
        // Only the source is awaited; both paths get the Canvas prefix.
        Assert.Equal("", p.Do("drag Canvas/" + from + " Canvas/" + to));
    }

    /// <summary>Waits for the solved question's stored answer log.</summary>
    static void Stored(Play p, string qid, int fails) =>
        p.Until(() => LocalDataService.GetQuestionLogs().Any(l => l.OrginalQID == qid && l.Fails == fails && l.FinishedSuccessfully == 1));

    [Fact]
    public void InfoPageButtonMovesOnAndTheLastDistrictEndsOnTheMap()
    {
        // The district also holds a question of a type this version does not know: the others still play.
        var p = Open(0, 4, "100Z01", () => LocalDataService.DBAddQuestions(new List<Question> {
            new Question { QID = 2000, ZID = 0, DID = 4, Arrange = 2, OriginalID = "100N01", XML = "<Question QType=\"N\" QID=\"100N01\" />", ResourcesSize = "<ResourcesSize />" } }));
        // The info page button is the only input; district 4 is the zone's last district, so
        // finishing it passes it and goes back through the loader.
        Tap(p, "QuestionManager/TypeZManager/typeZElement/Button");
        // The wait ends only when both the stored pass and the finished transition are seen.
        p.Until(() => LocalDataService.DBGetDistrictState(0, 4, -1) == PassState.Pass && p.Sees("SceneTransition/Loader", "End!"));
        // After the last district ends, the selection still points at district 4.
        Assert.Equal(4, Shared.SelectedDistrictID);
        // Neither the info page nor the unknown N question stores a log.
        Assert.Empty(LocalDataService.GetQuestionLogs());
    }

    [Fact]
    public void AStoredNextDistrictAlreadyPassedIsNotOpenedAgain()
    {
        // District 5, a copy of the info page with its files on disk, is passed.
        var p = Open(0, 4, "100Z01", () =>
        {
            // Offset by 2000, so this copy's QID differs from both the bank row and the copy Open
            // adds at 1000.
            var q = Bank.Questions().First(x => x.OriginalID == "100Z01");
            q.QID += 2000; q.DID = 5;
            LocalDataService.DBAddQuestions(new List<Question> { q });
        }, passed: 5);
        // With district 5 already passed, finishing district 4 returns to SelectDistrict instead
        // of opening district 5.
        Tap(p, "QuestionManager/TypeZManager/typeZElement/Button");
        p.Until(() => p.Scene == "SelectDistrict");
        Assert.Equal(PassState.Pass, LocalDataService.DBGetDistrictState(0, 4, -1));
    }

    [Fact]
    public void TypeATapAllAnswers()
    {
        var p = Open(0, 4, "100A01");
        // Element 1 is the wrong answer: tapping it first is the single fail checked below, and 0
        // and 2 then finish the question, as in the district test.
        Tap(p, "QuestionManager/TypeAManager/typeAElement[1]", "QuestionManager/TypeAManager/typeAElement[0]", "QuestionManager/TypeAManager/typeAElement[2]");
        Stored(p, "100A01", 1);
    }

    [Fact]
    public void TypeCTapInOrder()
    {
        var p = Open(0, 4, "100C01");
        // Tapping 1 before 0 is out of order and costs one fail; 0, 1, 2 then complete the order.
        Tap(p, "QuestionManager/TypeCManager/typeCElement[1]", "QuestionManager/TypeCManager/typeCElement[0]",
            "QuestionManager/TypeCManager/typeCElement[1]", "QuestionManager/TypeCManager/typeCElement[2]");
        Stored(p, "100C01", 1);
    }

    [Fact]
    public void TypeFTurnTilesToTheirTrueState()
    {
        var p = Open(0, 4, "100F01");
        // Tile 1 is tapped twice and returns to its starting state without adding a fail.
        Tap(p, "QuestionManager/TypeFManager/typeFElement[0]", "QuestionManager/TypeFManager/typeFElement[1]", "QuestionManager/TypeFManager/typeFElement[1]");
        Stored(p, "100F01", 0);
    }

    [Fact]
    public void TypeHSwapTilesIntoPlace()
    {
        var p = Open(0, 4, "101H01");
        Tap(p, "QuestionManager/TypeHManager/typeHElement[0]");
        // The first tap only selects the tile, which shows an outline.
        Assert.True(p.Sees("Canvas/QuestionManager/TypeHManager/typeHElement[0]", "outline"));
        Tap(p, "QuestionManager/TypeHManager/typeHElement[1]");
        // The second tap swaps the two tiles, so tile 0 now sits at the screen centre (960,540)
        // and the question is solved with no fail.
        Assert.True(p.Sees("Canvas/QuestionManager/TypeHManager/typeHElement[0]", "(960,540"));
        Stored(p, "101H01", 0);
    }

    [Fact]
    public void TypeLTapTheAskedNumberOfPictures()
    {
        var p = Open(0, 4, "102L01");
        // Pictures 3 and 0 make up the asked number and are both right, so no fail is stored.
        Tap(p, "QuestionManager/TypeLManager/typeAElement[3]", "QuestionManager/TypeLManager/typeAElement[0]");
        Stored(p, "102L01", 0);
    }

    [Fact]
    public void TypeOTypeTheNumberOnTheKeypad()
    {
        var p = Open(0, 4, "102O01");
        // 5 and Confirm is a wrong answer and counts one fail; the field afterwards holds only the
        // digit typed next, so a wrong Confirm clears the input.
        Tap(p, "QuestionManager/TypeOManager/Keyboard/5", "QuestionManager/TypeOManager/Keyboard/Confirm", "QuestionManager/TypeOManager/Keyboard/3");
        Assert.True(p.Sees("Canvas/QuestionManager/TypeOManager/InputObject/Text", "text=\"\u0663\""));
        Tap(p, "QuestionManager/TypeOManager/Keyboard/Confirm");
        Stored(p, "102O01", 1);
    }

    [Fact]
    public void TypeQTapTheRightPictures()
    {
        var p = Open(0, 4, "103Q01");
        // Picture 1 is the wrong tap and costs one fail; 0 and 2 complete the question.
        Tap(p, "QuestionManager/TypeQManager/typeQElement[1]", "QuestionManager/TypeQManager/typeQElement[0]", "QuestionManager/TypeQManager/typeQElement[2]");
        Stored(p, "103Q01", 1);
    }

    [Fact]
    public void TypeBDragToMatchPairs()
    {
        var p = Open(0, 4, "101B01");
        // 0 onto 3 is a wrong pair and costs the one fail; 0 onto 2 is right and draws a line
        // clone.
        Drag(p, "QuestionManager/TypeBManager/typeBElement[0]", "QuestionManager/TypeBManager/typeBElement[3]");
        Drag(p, "QuestionManager/TypeBManager/typeBElement[0]", "QuestionManager/TypeBManager/typeBElement[2]");
        Assert.True(p.Sees("Canvas/QuestionManager/TypeBManager/Line(Clone)"));
        // The second pair is dragged from its other side.
        Drag(p, "QuestionManager/TypeBManager/typeBElement[3]", "QuestionManager/TypeBManager/typeBElement[1]");
        Stored(p, "101B01", 1);
    }

    [Fact]
    public void TypeIDragPicturesOntoTheirTargets()
    {
        // The plain picture is made a second target, a wrong one for the draggable: a drop on it is one fail.
        var p = Open(0, 4, "101I01", () =>
        {
            // Single holds because Open's seed has just put the one question into district 4.
            var q = LocalDataService.DBGetQuestionsByDistrict(0, 4).Single();
            q.XML = q.XML.Replace(" Type=\"0\"", " Type=\"2\"");
            LocalDataService.DBAddQuestions(new List<Question> { q });
        });
        // Element 1 is dropped on element 2, the plain picture that the XML edit made into a wrong
        // target.
        Drag(p, "QuestionManager/TypeIManager/typeIElement[1]", "QuestionManager/TypeIManager/typeIElement[2]");
        // Back at its start, now the manager's last child.
        Assert.True(p.Sees("Canvas/QuestionManager/TypeIManager/typeIElement[2]", "(560,540"));
        // The draggable, now at index 2, is dropped on element 0, the right target.
        Drag(p, "QuestionManager/TypeIManager/typeIElement[2]", "QuestionManager/TypeIManager/typeIElement[0]");
        Stored(p, "101I01", 1);
    }

    /// <summary>Leaves the first path from its first point (a fail), then traces each path through its points.</summary>
    static void Trace(Play p, string manager, params int[] pathYs)
    {
        // Coordinates are screen pixels, and each path runs horizontally from x 710 to x 1210 at
        // its y.
        Ready(p, "QuestionManager/" + manager + "/PointsObject/Point[0]");
        // Moving 150 px up from the path's start leaves the path, which is the fail; for a path at
        // y 690 the move goes to y 540.
        foreach (var c in new[] { "press 710 " + pathYs[0], "move 710 " + (pathYs[0] - 150), "release", "wait 1" }) p.Do(c);
        foreach (var y in pathYs)
            foreach (var c in new[] { "press 710 " + y, "move 1210 " + y, "release", "wait 1" }) p.Do(c);
    }

    [Fact]
    public void TypeGTraceEachPathThroughItsPoints()
    {
        var p = Open(0, 4, "102G01");
        // A stroke begun while the last release's reset is pending starts over with it: after the
        // reset, the second point is out of order, one more fail.
        Ready(p, "QuestionManager/TypeGManager/PointsObject/Point[0]");
        // Press and release at 800 690, then a stroke from 710 690 started while the reset is
        // pending. The reset fires during the first wait, adding one fail. Trace's leave-the-path
        // fail brings the total to the two stored below.
        foreach (var c in new[] { "press 800 690", "release", "press 710 690", "move 900 690", "wait 1", "move 1210 690", "release", "wait 1" }) p.Do(c);
        // Two paths, at y 690 and y 390.
        Trace(p, "TypeGManager", 690, 390);
        Stored(p, "102G01", 2);
    }

    [Fact]
    public void BackTappedMidTraceLeavesTheQuestion()
    {
        var p = Open(0, 4, "102G01");
        // Only the first of the two paths is traced before Back is clicked.
        Trace(p, "TypeGManager", 690);
        Assert.Equal("", p.Do("click Canvas/Back"));
        p.Until(() => p.Scene == "SelectDistrict");
    }

    [Fact]
    public void TypeRTraceEachPathThroughItsPoints()
    {
        var p = Open(0, 4, "103R01");
        // A single path at y 540; its one stored fail is the leave-the-path stroke.
        Trace(p, "TypeRManager", 540);
        Stored(p, "103R01", 1);
        // Once the question is solved, its points are removed.
        Assert.False(p.Sees("Canvas/QuestionManager/TypeRManager/PointsObject/Point[0]"));
    }

    [Fact]
    public void ADistrictPlayedToItsEndIsPassedAndTheNextOneFetchedMeanwhileOpens()
    {
        // District 1 lacks a voice until the game fetches it.
        var p = Open(0, 0, seed: () => File.Delete(LocalDataService.GetFilePath("GS20Q05")));
        // With no question id, Open leaves district 0 as the bank has it: an info page, then
        // questions of type A, C and F, played in that order.
        Tap(p, "QuestionManager/TypeZManager/typeZElement/Button");
        Tap(p, "QuestionManager/TypeAManager/typeAElement[0]", "QuestionManager/TypeAManager/typeAElement[2]");
        // After a correct answer, the win popup is centred and full screen with its Shown
        // animation.
        Assert.True(p.Sees("Canvas/WinPopUp", "(960,540 1920x1080) anim(Shown"));
        Tap(p, "WinPopUp/Next");
        Tap(p, "QuestionManager/TypeCManager/typeCElement[0]", "QuestionManager/TypeCManager/typeCElement[1]", "QuestionManager/TypeCManager/typeCElement[2]", "WinPopUp/Next");
        Tap(p, "QuestionManager/TypeFManager/typeFElement[0]", "QuestionManager/TypeFManager/typeFElement[1]", "QuestionManager/TypeFManager/typeFElement[1]");
        // 101B01 on the info text marks the next district's question as up.
        p.Until(() => p.Sees("Canvas/InfoText", "101B01"));
        Assert.Equal(PassState.Pass, LocalDataService.DBGetDistrictState(0, 0, -1));
        // One log each for A, C and F; the info page stores none.
        Assert.Equal(3, LocalDataService.GetQuestionLogs().Count);
    }

    [Fact]
    public void LogsAreStoredOnPauseAndSentOnceMoreThanTen()
    {
        // Ten stored logs of questions the server does not know: it leaves them unsaved.
        var p = Open(0, 0, seed: () => LocalDataService.AddQuestionsLog(Enumerable.Range(1, 10).Select(i => new QuestionLogs { QID = i }).ToList()));
        Tap(p, "QuestionManager/TypeZManager/typeZElement/Button");
        Tap(p, "QuestionManager/TypeAManager/typeAElement[1]", "QuestionManager/TypeAManager/typeAElement[0]", "QuestionManager/TypeAManager/typeAElement[2]");
        // The pause stores the logs and sends them: eleven stored logs, which is more than ten.
        p.Do("pause");
        p.Do("resume");
        p.Until(() => Bank.Server.AnswerLogs.Any(l => l.OrginalQID == "100A01" && l.FailNumber == 1));
        // The ten logs the server rejects come back unsaved and stay stored, still in order 1 to
        // 10.
        p.Until(() => LocalDataService.GetQuestionLogs().Select(l => l.QID).SequenceEqual(Enumerable.Range(1, 10)));

        // A record kept while a commit stores the earlier ones stays for the next commit.
        LogSystem.SetAnswerLog(new LogSystem.QLog(0) { qid = 1 });
        // CommitLogs runs as a coroutine on the data service, so the next SetAnswerLog call lands
        // while the commit is still in progress.
        Shared.DataService.StartCoroutine(LogSystem.CommitLogs());
        LogSystem.SetAnswerLog(new LogSystem.QLog(0) { qid = 2 });
        p.Until(() => LogSystem.questionLogs.All(l => l.qid != 1));
        // The commit removes only the qid 1 record it took, so the qid 2 record stays alone.
        Assert.Equal(2, LogSystem.questionLogs.Single().qid);
    }
}
