/*
 * Checks the game's data layer against the question rows Bank supplies. It covers parsing and
 * binding each question's XML, per-type parser rules, and culture-independent number parsing. It
 * also covers the folder rules that turn a resource name into a file path or URL, the zone,
 * district and pass-state tables built from stored questions, and the user and log tables. Three
 * of the five tests begin with Bank.FreshData, whose returned root is the prefix every expected
 * path is built on. Test parallelization is switched off for the assembly because the tests write
 * static game state such as Shared.Zones, Shared.SelectedZoneID and the thread culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Threading;
using CleverKid;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataLayerTests
{
    [Fact]
    public void EveryTypeOfTheBankParsesAndBindsItsLoadedFiles()
    {
        // Collects the type of every parsed question so the last assertion can check the whole
        // bank against the listed types.
        var types = new List<QuestionType>();
        foreach (var row in Bank.Questions())
        {
            var q = QuestionBase.ParseXML(row.XML);
            // ParseXML must carry the row's OriginalID through as OriginalQID.
            Assert.Equal(row.OriginalID, q.OriginalQID);
            types.Add(q.Type);
            // One clip per voice key, named by that key, so after finalize the question sound can
            // be traced by name back to the very clip object bound here.
            var clips = q.Voices.Keys.ToDictionary(k => k, k => AudioClip.Create(k, 100, 1, 100, false));
            // The loop runs over the clips dictionary's keys, so q.Voices is written without being
            // enumerated.
            foreach (var k in clips.Keys) q.Voices[k] = clips[k];
            foreach (var k in q.Pictures.Keys.ToList()) q.Pictures[k] = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
            // finalize runs only after every voice and picture key holds an asset.
            q.finalize();
            // Assert.Same, not Equal: finalize must hand over the bound clip itself.
            Assert.Same(clips[q.QuestionSound.name], q.QuestionSound.clip);
            // Every non-empty picture or voice key must be listed in the row's ResourcesSize XML;
            // empty keys are dropped before the check.
            Assert.Subset(new HashSet<string>(QuestionBase.ParseResourcesSizeXML(row.ResourcesSize).Keys), new HashSet<string>(q.Pictures.Keys.Concat(q.Voices.Keys).Where(k => k != "")));
        }
        // Each type seen must be one of these twelve, so a question of any other type fails the
        // test.
        Assert.Subset(new HashSet<QuestionType>(types), new HashSet<QuestionType> { QuestionType.TypeA, QuestionType.TypeB, QuestionType.TypeC, QuestionType.TypeF, QuestionType.TypeG,
            QuestionType.TypeH, QuestionType.TypeI, QuestionType.TypeL, QuestionType.TypeO, QuestionType.TypeQ, QuestionType.TypeR, QuestionType.TypeZ });
    }

    [Fact]
    public void ParserRulesPerType()
    {
        var bank = Bank.Questions().Select(r => QuestionBase.ParseXML(r.XML)).ToList();
        var g = bank.OfType<QuestionTypeG>().First();
        // Every path of the first G question must list its points with PointIndex 0, 1, 2… in
        // order; a path of three points indexed 0, 2, 1 would fail.
        Assert.True(g.Pathes.Count > 0 && g.Pathes.All(p => p.Points.Select(x => x.PointIndex).SequenceEqual(Enumerable.Range(0, p.Points.Count))));
        Assert.Equal("3", bank.OfType<QuestionTypeO>().First().AnswerValue);
        Assert.Equal(2, bank.OfType<QuestionTypeL>().First().AnswerCount);
        // An unknown type letter, and a lower-case letter even where the upper-case type exists,
        // make ParseXML return null instead of throwing.
        Assert.Null(QuestionBase.ParseXML("<Question QType=\"N\" QID=\"1\" />"));
        Assert.Null(QuestionBase.ParseXML("<Question QType=\"a\" QID=\"1\" />"));
        // The same file name given twice keeps its first size: 5, not 9.
        var sizes = QuestionBase.ParseResourcesSizeXML("<ResourcesSize><File name=\"GP10PC01\" size=\"5\"/><File name=\"GP10PC01\" size=\"9\"/></ResourcesSize>");
        Assert.Equal(5, sizes["GP10PC01"]);

        // A device in the Persian locale (decimal separator "/") reads dotted positions as written.
        var culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("fa-IR");
        try
        {
            // The first element of row 100A01 gets a fractional position, so the value read
            // depends on how the parser treats the culture's decimal separator.
            var a = (QuestionTypeA)QuestionBase.ParseXML(Bank.Questions().First(r => r.OriginalID == "100A01").XML.Replace("PositionX=\"-400\"", "PositionX=\"-400.5\""));
            Assert.Equal(-400.5f, a.Elements[0].Position.x);
        }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
    }

    [Fact]
    public void FileNamesFollowTheFolderRules()
    {
        // FreshData returns the data root that GetFilePath puts in front of every relative path.
        var root = Bank.FreshData();
        // Traced folder rules: GP10PC01 goes under G/P/10/ as .png, GS20Q01 under G/S/20/ as .ogg,
        // GVT001 under G/V/T/, UV50000001001 under U/V/50000001/, UP0000000001 under U/P/, and XP1
        // straight into the root.
        Assert.Equal(root + "G/P/10/GP10PC01.png", LocalDataService.GetFilePath("GP10PC01"));
        Assert.Equal(root + "G/S/20/GS20Q01.ogg", LocalDataService.GetFilePath("GS20Q01"));
        Assert.Equal(root + "G/V/T/GVT001.ogg", LocalDataService.GetFilePath("GVT001"));
        Assert.Equal(root + "U/V/50000001/UV50000001001.ogg", LocalDataService.GetFilePath("UV50000001001"));
        Assert.Equal(root + "U/P/UP0000000001.png", LocalDataService.GetFilePath("UP0000000001"));
        Assert.Equal(root + "XP1.png", LocalDataService.GetFilePath("XP1"));
        // A name that fits no rule, such as GX1, yields an empty string for both the path and the
        // URL.
        Assert.Equal("", LocalDataService.GetFilePath("GX1"));
        Assert.EndsWith("/CleverKidResources/G/P/10/GP10PC01.png", LocalDataService.GetFileURL("GP10PC01"));
        Assert.Equal("", LocalDataService.GetFileURL("GX1"));
    }

    [Fact]
    public void StoredQuestionsBuildDistrictsLevelsAndPassStates()
    {
        var root = Bank.FreshData();
        var rows = Bank.Questions();
        // Two extra rows in zone 4, districts 0 and 18, reuse the first row's XML and list no
        // files.
        rows.Add(new Question { QID = 900, ZID = 4, DID = 0, Arrange = 1, XML = rows[0].XML, ResourcesSize = "<ResourcesSize />" });
        rows.Add(new Question { QID = 918, ZID = 4, DID = 18, Arrange = 1, XML = rows[0].XML, ResourcesSize = "<ResourcesSize />" });
        // Questions are stored first, then the district-state tables are built, and only then are
        // the levels read into Shared.Zones.
        LocalDataService.DBAddQuestions(rows);
        LocalDataService.DBInitialDistrictStates();
        LocalDataService.InitialDistrictState();
        Shared.Zones = LocalDataService.DBGetLevelsData();

        Assert.Equal(7, Shared.Zones.Count);
        Assert.Equal(4, Shared.Zones[0].Districts.Count);
        Assert.Equal(4, LocalDataService.DBGetDistricts(0).Count);
        // Zone 4's local table returns only district 0, although a question for district 18 is
        // also stored.
        Assert.Equal(new[] { 0 }, LocalDataService.DBGetDistricts(4).Select(d => d.DID));
        // DataService.GetDistricts reports three districts for zone 4, the third one not
        // downloaded.
        var zone4 = new DataService().GetDistricts(4);
        Assert.Equal(3, zone4.Count);
        Assert.Equal(DownloadState.NotDownloaded, zone4[2].downloadState);
        Assert.Equal(PassState.Current, LocalDataService.DBGetDistrictState(0, 0, LocalDataService.DBGetCurrentDistrictPosition(0)));

        // DBSetDistrictPass runs with zone 0 selected; it moves the current position from 0 to 1
        // and leaves district 0 passed, giving one passed district.
        Shared.SelectedZoneID = 0;
        LocalDataService.DBSetDistrictPass(0, 0);
        Assert.Equal(1, LocalDataService.DBGetCurrentDistrictPosition(0));
        Assert.Equal(PassState.Pass, LocalDataService.DBGetDistrictState(0, 0, 1));
        Assert.Equal(1, LocalDataService.GetZoneDPSCount(0));

        // Progress stays false until every file of zone 0, district 0 exists on disk; the test
        // then writes each one with the byte count listed for it.
        Assert.False(LocalDataService.DBUpdateProgress(0, 0));
        foreach (var row in rows.Where(r => r.ZID == 0 && r.DID == 0))
            foreach (var file in QuestionBase.ParseResourcesSizeXML(row.ResourcesSize))
                File.WriteAllBytes(LocalDataService.GetFilePath(file.Key), new byte[file.Value]);
        Assert.True(LocalDataService.DBUpdateProgress(0, 0));
        Assert.True(LocalDataService.DBGetDistrict(0, 0).IsDownloaded);
    }

    [Fact]
    public void UsersAndLogsAreStoredAndCleared()
    {
        Bank.FreshData();
        // A fresh data folder holds a single account with UCID -1, and AddUser replaces it, so
        // Single still finds one row.
        Assert.Equal(-1, LocalDataService.GetUser().Single().UCID);
        LocalDataService.AddUser(new UserAccount { UPID = 3, UCID = 7, TellNumber = "09121234567" });
        Assert.Equal(7, LocalDataService.GetUser().Single().UCID);

        LocalDataService.AddQuestionsLog(Enumerable.Range(1, 3).Select(i => new QuestionLogs { QID = i }).ToList());
        var logs = LocalDataService.GetQuestionLogs();
        // Deleting the first two of three logs leaves only QID 3.
        LocalDataService.DeleteSavedLogs(logs.Take(2).ToList());
        Assert.Equal(3, LocalDataService.GetQuestionLogs().Single().QID);
        LocalDataService.ClearLogs();
        Assert.Empty(LocalDataService.GetQuestionLogs());

        Assert.True(LocalDataService.DeleteUser());
        Assert.Empty(LocalDataService.GetUser());
    }
}
