// The Player: the Splash scene, the game's first, with the objects that live on across scenes.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    /// <summary>
    /// Builds the game's first scene in code: the data and dispatch services, a scene-transition
    /// loader whose Start clip fires AnimationTrigger at 0.5, a cursor layer that never takes taps,
    /// and three pages for the SplashManager. The three pages are the loading screen, a
    /// no-connection popup and a forced-update popup, and each popup's button calls back into the
    /// manager.
    /// </summary>
    static class SplashScene
    {
        public static void Build()
        {
            new GameObject("DataService").AddComponent<DataService>();
            new GameObject("Dispatcher").AddComponent<Dispatcher>();

            // The scene transition: SceneLoader keeps its parent; the "Start" animation calls AnimationTrigger.
            var transition = Player.Build.Canvas("SceneTransition", 100);
            // The loader fills the screen on the transition canvas and carries the Animator that
            // the clip event below is added to.
            var loader = Player.Build.Node("Loader", transition.transform, 0, 0, Screen.width, Screen.height, typeof(SceneLoader), typeof(Animator));
            loader.GetComponent<Animator>().AddClipEvent("Start", 0.5f, "AnimationTrigger");

            new GameObject("Main Camera").AddComponent<Camera>();

            // The pointer's cursor, drawn above everything and never hit by taps.
            var cursorCanvas = Player.Build.Canvas("CursorCanvas", 200, raycaster: false);
            var cursor = Player.Build.Image("Cursor", cursorCanvas.transform, 0, 0, 64, 64, Assets.Sprite("Cursor", 64, 64));
            cursor.raycastTarget = false;
            var controller = cursorCanvas.AddComponent<CursorController>();
            controller.CursorImage = cursor;
            // The default is the image's starting sprite, so switching back from PressedCursor
            // restores the cursor's first look.
            controller.DefaultCursor = cursor.sprite;
            controller.PressedCursor = Assets.Sprite("CursorPressed", 64, 64);
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = Player.Build.Canvas("Canvas").transform;

            var splash = new GameObject("SplashManager").AddComponent<SplashManager>();
            // The version number this build reports to SplashManager.
            splash.CurrentVersion = 1;
            splash.MainPage = Player.Build.Page("MainPage", canvas);
            // Wide (20:9) screens stretch the background to their width.
            var fixer = Player.Build.Image("Background", splash.MainPage.transform, 0, 0, 1920, 1080, Assets.Sprite("SplashBackground", 1920, 1080)).gameObject.AddComponent<AspectRatioFixer>();
            // Only x grows: at 1080 px height a 20:9 screen is 2400 px wide, and 1920 × 1.25 is
            // 2400.
            fixer._20by9Size = new Vector3(1.25f, 1, 1);
            Player.Build.Label("Title", splash.MainPage.transform, 0, 0, 1200, 200, "در حال بارگذاری");

            // The popups are pages on the same canvas as the main page, each with one button bound
            // to a SplashManager method.
            splash.PopUp = Player.Build.Page("PopUp", canvas);
            Player.Build.Label("Message", splash.PopUp.transform, 0, 100, 1200, 200, "اتصال به اینترنت برقرار نیست");
            Player.Build.Button("OK", splash.PopUp.transform, 0, -150, 300, 120, "تایید").Calls(splash, "OkayButton");

            splash.ForceupdatePopUp = Player.Build.Page("ForceupdatePopUp", canvas);
            Player.Build.Label("Message", splash.ForceupdatePopUp.transform, 0, 100, 1200, 200, "نسخه جدید بازی را نصب کنید");
            Player.Build.Button("Update", splash.ForceupdatePopUp.transform, 0, -150, 300, 120, "به روز رسانی").Calls(splash, "OnForceUpdateClick");
        }
    }
}
