// The Player: the scenes it can build, by the names the scripts load.
using UnityEngine;

namespace Player
{
    static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("Splash", SplashScene.Build);
            Engine.RegisterScene("ParentScene", ParentScene.Build);
            Engine.RegisterScene("SelectDistrict", SelectDistrictScene.Build);
            Engine.RegisterScene("SelectZone", SelectZoneScene.Build);
            Engine.RegisterScene("ShowQuestion", ShowQuestionScene.Build);
        }
    }
}
