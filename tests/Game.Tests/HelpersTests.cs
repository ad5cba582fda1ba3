using CleverKid;
using UnityEngine;
using UnityEngine.UI;
using UnityPersianSupport;
using Xunit;

/// <summary>Persian text and scene helpers, through their places in the Player's scenes.</summary>
public class HelpersTests
{
    /// <summary>A static label as the scenes have them: PersianTextFixer shapes it when it starts.</summary>
    static string Label(string text)
    {
        Engine.Reset();
        var label = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
        label.text = text;
        label.gameObject.AddComponent<PersianTextFixer>();
        Engine.Step(Player.Host.FrameTime);
        return label.text;
    }

    [Fact]
    public void PersianLettersTakeTheirPlaceInTheWordAndLabelsWrapByWidth()
    {
        Assert.Equal("\uFE8F", Label("ب"));
        Assert.Equal("\uFE90\uFE92\uFE91", Label("ببب"));
        Assert.Equal("\uFE90\uFE91 \uFE90\uFE91", Label("بب بب"));
        Assert.Equal("!\uFE90\uFE91", Label("بب!"));
        Assert.Equal("\uFE8F\uFE8E\uFE91", Label("باب"));
        Assert.Equal("\u0661\u0662", Label("12"));
        // Yeh with hamza ends a word in its final form; alone, it and hamza each keep their own glyph.
        Assert.Equal("\uFE8A\uFE91", Label("بئ"));
        Assert.Equal("\uFE89", Label("ئ"));
        Assert.Equal("\uFE80", Label("ء"));

        var narrow = new GameObject("Question", typeof(RectTransform)).AddComponent<Text>();
        narrow.fontSize = 40;
        narrow.rectTransform.sizeDelta = new Vector2(300, 200);
        var lines = PersianFixer.FixMultiline("بب بب بب بب بب بب", narrow).Split('\n');
        Assert.Equal(new[] { "\uFE90\uFE91 \uFE90\uFE91 \uFE90\uFE91 \uFE90\uFE91 \uFE90\uFE91", "\uFE90\uFE91" }, lines);
        narrow.horizontalOverflow = HorizontalWrapMode.Overflow;
        Assert.DoesNotContain("\n", PersianFixer.FixMultiline("بب بب بب بب بب بب", narrow));
    }

    [Fact]
    public void CursorFollowsThePointerAndShowsThePress()
    {
        var p = new Play();
        p.Do("press 300 400");
        p.Do("move 500 400");
        Assert.True(p.Sees("CursorCanvas/Cursor", "(500,400 64x64) image=CursorPressed"));
        p.Do("release");
        Assert.True(p.Sees("CursorCanvas/Cursor", "image=Cursor"));
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void WideScreensStretchTheBackground()
    {
        var wide = new Play(screen: new Vector2(2400, 1080));
        wide.Until(() => wide.Sees("Canvas/MainPage/Background", "(1200,540 2400x1080)"));
        var usual = new Play();
        usual.Until(() => usual.Sees("Canvas/MainPage/Background", "(960,540 1920x1080)"));
    }

    [Fact]
    public void TheMapsBackgroundRepeatsAsTheMapScrolls()
    {
        var p = new Play(seed: () =>
        {
            Play.SignedIn();
            Shared.IsZoneFirstTime[0] = false;
        });
        p.Until(() => p.Scene == "SelectZone" && p.Sees("Canvas/SelectZonePage"));
        Shared.SelectedZoneID = 0;
        LocalDataService.DBSetDistrictPass(0, 0);
        p.Do("click Canvas/SelectZonePage/PageSwiper/Zone0/Image");
        p.Until(() => p.Scene == "SelectDistrict");
        p.Do("wait 0.1");
        // The map centres district 1: the camera follows it, and the strip of three 6.4-unit layers scrolls a hundredth as far, wrapping.
        Assert.True(p.Sees("Main Camera", "at (3660,540)"));
        Assert.True(p.Sees("Background/Layer0", "at (17.4,0)"));
        Assert.True(p.Sees("Background/Layer1", "at (4.6,0)"));
        Assert.True(p.Sees("Background/Layer2", "at (11,0)"));
    }
}
