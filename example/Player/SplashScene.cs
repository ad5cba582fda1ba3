// The Player: the Splash scene, the game's first, with the objects that live on across scenes.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    static class SplashScene
    {
        public static void Build()
        {
            new GameObject("DataService").AddComponent<DataService>();
            new GameObject("Dispatcher").AddComponent<Dispatcher>();

            // The scene transition: SceneLoader keeps its parent; the "Start" animation calls AnimationTrigger.
            var transition = Player.Build.Canvas("SceneTransition", 100);
            var loader = Player.Build.Node("Loader", transition.transform, 0, 0, Screen.width, Screen.height, typeof(SceneLoader), typeof(Animator));
            loader.GetComponent<Animator>().AddClipEvent("Start", 0.5f, "AnimationTrigger");

            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = Player.Build.Canvas("Canvas").transform;

            var splash = new GameObject("SplashManager").AddComponent<SplashManager>();
            splash.CurrentVersion = 1;
            splash.MainPage = Player.Build.Page("MainPage", canvas);
            Player.Build.Label("Title", splash.MainPage.transform, 0, 0, 1200, 200, "در حال بارگذاری");

            splash.PopUp = Player.Build.Page("PopUp", canvas);
            Player.Build.Label("Message", splash.PopUp.transform, 0, 100, 1200, 200, "اتصال به اینترنت برقرار نیست");
            Player.Build.Button("OK", splash.PopUp.transform, 0, -150, 300, 120, "تایید").Calls(splash, "OkayButton");

            splash.ForceupdatePopUp = Player.Build.Page("ForceupdatePopUp", canvas);
            Player.Build.Label("Message", splash.ForceupdatePopUp.transform, 0, 100, 1200, 200, "نسخه جدید بازی را نصب کنید");
            Player.Build.Button("Update", splash.ForceupdatePopUp.transform, 0, -150, 300, 120, "به روز رسانی").Calls(splash, "OnForceUpdateClick");
        }
    }
}
