/*
 * Plays zone 0's SelectDistrict map: how each district's image shows its pass and download state,
 * the first-visit intro, dragging the map, and tap-to-download with its progress bar. It also
 * covers recovery from a failed download and the character walking or jumping to a district before
 * ShowQuestion opens. Start seeds a signed-in account and waits for SelectZone. OpenMap waits
 * until Shared.selectDistrictManager is replaced, which works for a first open and a reopen alike.
 * Downloaded copies a district's files from the data folder's resources tree and calls
 * DBUpdateProgress, so the district counts as downloaded without any network fetch.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CleverKid;
using UnityEngine;
using Xunit;

/// <summary>The Player's SelectDistrict scene, zone 0 (districts 0–3), reached as the zone tap does.</summary>
public class SelectDistrictSceneTests
{
    /// <summary>
    /// Placeholder objects are named by district number in parentheses.
    /// </summary>
    static string Place(int did) => "Canvas/ScrollView/Content/Map0/Districts/PlaceHolder (" + did + ")";
    const string Holder = "Canvas/ScrollView/Content/ZeydHolder";

    const string ZoneImage = "Canvas/SelectZonePage/PageSwiper/Zone0/Image";

    /// <summary>A signed-in start: the Splash updates the questions and opens SelectZone.</summary>
    static Play Start()
    {
        var p = new Play(seed: Play.SignedIn);
        p.Until(() => p.Scene == "SelectZone" && p.Sees(ZoneImage));
        return p;
    }

    /// <summary>Opens a zone's map: zone 0 by its tap on SelectZone, else as the zone tap does.</summary>
    static void OpenMap(Play p, int zone = 0)
    {
        // The manager from before the load; a new instance shows the map has loaded again,
        // whichever scene the test came from.
        var old = Shared.selectDistrictManager;
        if (zone == 0 && p.Scene == "SelectZone") p.Do("click " + ZoneImage);
        else
        {
            Shared.SelectedZoneID = zone;
            Shared.SceneLoader.Load("SelectDistrict");
        }
        p.Until(() => Shared.selectDistrictManager != old);
    }

    /// <summary>The district's files lie in the data folder, as an earlier download left them.</summary>
    static void Downloaded(int did)
    {
        // Every resource file under the data folder's resources tree is listed once and then
        // matched by name without its extension.
        var files = Directory.GetFiles(Path.Combine(Bank.Data, "resources"), "*", SearchOption.AllDirectories);
        foreach (var q in LocalDataService.DBGetQuestionsByDistrict(0, did))
            foreach (var name in QuestionBase.ParseResourcesSizeXML(q.ResourcesSize).Keys)
                File.Copy(files.First(f => Path.GetFileNameWithoutExtension(f) == name), LocalDataService.GetFilePath(name), true);
        LocalDataService.DBUpdateProgress(0, did);
    }

    [Fact]
    public void MapShowsTheDistrictStatesTheFirstVisitIntroAndGoesBack()
    {
        var p = Start();
        OpenMap(p);
        Assert.True(p.Sees("Canvas/ZeydTimeline", "timeline=zeydDistrictTimeline playing"));
        Assert.False(p.Sees(Holder + "/Zeyd"));
        // Back returns an empty reply, meaning the command met no error.
        Assert.Equal("", p.Do("click Canvas/Back"));
        p.Until(() => p.Scene == "SelectZone" && p.Sees(ZoneImage));

        // Districts 0 to 2 get their files and district 0 is passed, so the map shows pass,
        // current, notPass and, for district 3, notDownloaded.
        for (int d = 0; d < 3; d++) Downloaded(d);
        LocalDataService.DBSetDistrictPass(0, 0);
        OpenMap(p);
        Assert.True(p.Sees(Place(0), "image=pass"));
        Assert.True(p.Sees(Place(1), "image=current"));
        Assert.True(p.Sees(Place(2), "image=notPass"));
        // The label is one-based: district 2 reads "3".
        Assert.True(p.Sees(Place(2) + "/IndexUI", "text=\"3\""));
        Assert.True(p.Sees(Place(3), "image=notDownloaded"));
        // The map scrolls the current district to the middle; the character stands above it.
        Assert.True(p.Sees(Place(1), "(960,590 "));
        // The character's holder stands 100 above the current district, which is scrolled to x
        // 960.
        Assert.True(p.Sees(Holder, "(960,690 "));
        Assert.True(p.Sees(Holder + "/Zeyd"));
        Assert.False(p.Sees("Canvas/ZeydTimeline"));

        // A drag that starts on a district scrolls the map, and the camera with it; a tap then still opens it.
        var cameraX = Player.Host.Find("Main Camera").transform.position.x;
        // A 300-pixel drag to the left moves district 1 from x 960 to 660 and the camera by -300.
        foreach (var c in new[] { "press 960 590", "move 660 590", "release" }) p.Do(c);
        Assert.True(p.Sees(Place(1), "(660,590 "));
        Assert.Equal(cameraX - 300, Player.Host.Find("Main Camera").transform.position.x);
        Assert.Equal("", p.Do("click " + Place(1)));
        p.Until(() => p.Scene == "ShowQuestion");
    }

    [Fact]
    public void EachZonesCharacterStandsAtItsCurrentDistrict()
    {
        var p = Start();
        // Zone 1's district 0 is stored as passed before its map opens.
        LocalDataService.UpdateDistrictPassStates(new List<DistrictPassState> { new DistrictPassState(1, 0, true) });
        OpenMap(p, zone: 1);
        Assert.True(p.Sees("Canvas/ScrollView/Content/Map1/Districts/PlaceHolder (0)", "(960,390 "));
        // Zone 1's character stands 100 above its centred district 0, at y 490 against 390.
        Assert.True(p.Sees("Canvas/ScrollView/Content/Gorz02Holder/Gorz02", "(960,490 "));
    }

    [Fact]
    public void TapDownloadsTheDistrictWithProgressThenShowsItDownloaded()
    {
        var p = Start();
        OpenMap(p);
        Assert.Equal("", p.Do("click " + Place(0)));
        float midway = 0;
        p.Until(() =>
        {
            var bar = Player.Host.Find(Place(0)).GetComponentsInChildren<UnityEngine.UI.Slider>().FirstOrDefault();
            // Keeps a bar value strictly between 0.1 and 0.9, proving the bar was seen partway and
            // did not jump from empty to full.
            if (bar != null && bar.value > 0.1f && bar.value < 0.9f) midway = bar.value;
            return p.Sees(Place(0), "image=current");
        });
        Assert.True(midway > 0, "the bar never stood between the ends");
        Assert.False(p.Sees(Place(0) + "/LoadingBar(Clone)"));
        var expected = Bank.Questions().Where(q => q.ZID == 0 && q.DID == 0)
            .SelectMany(q => QuestionBase.ParseResourcesSizeXML(q.ResourcesSize)).ToList();
        // Zone 0, district 0 lists 18 distinct files, and each is checked against the byte length
        // listed for it.
        Assert.Equal(18, expected.Select(f => f.Key).Distinct().Count());
        foreach (var f in expected) Assert.Equal(f.Value, new FileInfo(LocalDataService.GetFilePath(f.Key)).Length);

        // Two requests in one frame, as the next-district prefetch and a tap can make: each district is downloaded once.
        var finished = new List<int>();
        // Any report whose title is not "Downloading" counts as a finish; the list is locked
        // because the reports may come from another thread.
        ShowDowloadingProgressFunc progress = (zid, did, title, index, received, total, count) => { lock (finished) if (title != "Downloading") finished.Add(did); };
        Shared.DataService.ADDDownloadDistrictResources(0, 1, progress);
        Shared.DataService.ADDDownloadDistrictResources(0, 2, progress);
        p.Until(() => DataService.downloadQueue.Count == 0 && LocalDataService.DBGetDistrict(0, 2).IsDownloaded);
        // A further second lets a duplicate finish arrive before the list is checked for exactly
        // [1, 2].
        p.Do("wait 1");
        lock (finished) Assert.Equal(new[] { 1, 2 }, finished);
    }

    [Fact]
    public void FailedDownloadReturnsTheDistrictToNotDownloaded()
    {
        var p = Start();
        OpenMap(p);
        Bank.Server.Stop();
        try
        {
            Assert.Equal("", p.Do("click " + Place(0)));
            // With the server stopped, the tap ends with "Download failed" in the log and the
            // loading bar removed.
            p.Until(() => p.Printed.Contains("Download failed") && !p.Sees(Place(0) + "/LoadingBar(Clone)"));
            Assert.True(p.Sees(Place(0), "image=notDownloaded"));
        }
        finally { Bank.Server.Start(); }
        // Not downloaded again, so a tap downloads it.
        Assert.Equal("", p.Do("click " + Place(0)));
        // The server is back, and the same tap now downloads the district through to current.
        p.Until(() => p.Sees(Place(0), "image=current"));
    }

    [Fact]
    public void DownloadedDistrictWalksOrJumpsTheCharacterThereAndOpensShowQuestion()
    {
        var p = Start();
        for (int d = 0; d < 4; d++) Downloaded(d);
        OpenMap(p);
        var start = Player.Host.Find(Holder).transform.position;
        Assert.Equal("", p.Do("click " + Place(2)));
        // When the district choice is logged, the character has not yet moved; it walks to
        // 1560,490 before ShowQuestion opens.
        p.Until(() => p.Printed.Contains("SelectedDistrictID2"));
        Assert.Equal(start, Player.Host.Find(Holder).transform.position);
        p.Until(() => !Shared.CharacterIsMoving);
        Assert.True(p.Sees(Holder, "(1560,490 "));
        p.Until(() => p.Scene == "ShowQuestion");
        Assert.Equal(2, Shared.SelectedDistrictID);

        // Three districts from the current one: the character is put there at once.
        OpenMap(p);
        Assert.Equal("", p.Do("click " + Place(3)));
        p.Until(() => p.Printed.Contains("SelectedDistrictID3"));
        // The holder is at district 3's place, 100 above it, as soon as the choice is logged.
        Assert.True(p.Sees(Holder, "(1860,690 "));
        p.Until(() => p.Scene == "ShowQuestion");
        Assert.Equal(3, Shared.SelectedDistrictID);
    }
}
