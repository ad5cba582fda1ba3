// The Player: the SelectDistrict scene (the zones' district maps, characters, intro timelines) and the prefabs and pictures it loads.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the district-selection scene in code and registers the pictures, timelines and
    /// prefabs it loads by path. Prefabs puts five 180 px state sprites, six six-second timeline
    /// assets and two prefab factories into the engine's tables: a sized loading bar wired to its
    /// own slider, and a 200 px spinner picture. Build lays out a scroll view whose content holds
    /// six zone maps of twenty button places each, four hidden characters in holders and four
    /// hidden intro timelines. It hands them all, in creation order, to one SelectDistrictManager,
    /// whose lists are therefore indexed by zone and by character. A camera follows the scroll
    /// content and moves a three-layer hill background with it.
    /// </summary>
    static class SelectDistrictScene
    {
        /// <summary>District places on each zone's map (zone 4's script reaches DIDs 18 and 19).</summary>
        const int Places = 20, Spacing = 300, MapWidth = Places * Spacing + 600;

        /// <summary>The characters by the scripts' CharacterIndex: zeyd (zone 0), Gorz01 (zones 2, 3), Gorz02 (zones 1, 5), Gorz03 (zone 4).</summary>
        static readonly string[] Characters = { "Zeyd", "Gorz01", "Gorz02", "Gorz03" };

        public static void Prefabs()
        {
            // Each state name is both the sprite's name and the last part of its resource path, so
            // a state string leads straight to its 180 by 180 picture.
            foreach (var state in new[] { "notDownloaded", "notPass", "current", "pass", "downloaded" })
                Engine.RegisterResource("SelectDistrict/DistrictImages/" + state, Assets.Sprite(state, 180, 180));

            // Six timeline assets, each six seconds long and named as its key, against four
            // characters: three of the characters serve two zones each.
            foreach (var timeline in new[] { "zeydDistrictTimeline", "Gorz02DistrictTimeline-Mountain", "Gorz01DistrictTimeline-City",
                "Gorz01DistrictTimeline-Desert", "Gorz03DistrictTimeline-Mars", "Gorz02DistrictTimeline-House" })
                Engine.RegisterResource("TimeLine/" + timeline, new PlayableAsset { name = timeline, duration = 6 });

            Engine.Prefab("SelectDistrict/LoadingBar", () =>
            {
                var bar = new GameObject("LoadingBar", typeof(RectTransform), typeof(Slider), typeof(LoadingBar));
                ((RectTransform)bar.transform).sizeDelta = new Vector2(160, 30);
                // The bar's own script drives the Slider on the same object; left unset, its
                // slider field would stay null.
                bar.GetComponent<LoadingBar>().slider = bar.GetComponent<Slider>();
                return bar;
            });

            Engine.Prefab("Splash/Loading", () =>
            {
                var spinner = new GameObject("Loading", typeof(RectTransform), typeof(Image));
                ((RectTransform)spinner.transform).sizeDelta = new Vector2(200, 200);
                spinner.GetComponent<Image>().sprite = Assets.Sprite("Loading", 200, 200);
                return spinner;
            });
        }

        public static void Build()
        {
            // Unity UI only receives clicks and drags when an EventSystem exists in the scene.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = Player.Build.Canvas("Canvas").transform;

            // The map's viewport picture catches the drags that scroll it.
            var scroll = Player.Build.Node("ScrollView", canvas, 0, 0, Screen.width, Screen.height, typeof(Image), typeof(ScrollRect)).GetComponent<ScrollRect>();
            var content = (RectTransform)Player.Build.Node("Content", scroll.transform, 0, 0, Screen.width, Screen.height).transform;
            scroll.content = content;

            // The camera follows the map as it scrolls; the background behind it scrolls with the camera (100 px a unit), repeating.
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(Follow));
            camera.GetComponent<Follow>().target = content;
            var background = new GameObject("Background");
            var cycle = background.AddComponent<SpriteCycle>();
            for (int i = 0; i < 3; i++)
            {
                var layer = new GameObject("Layer" + i).AddComponent<SpriteRenderer>();
                layer.transform.SetParent(background.transform, false);
                layer.sprite = Assets.Sprite("Hills" + i, 640, 1080);
                cycle.spriteRenderers.Add(layer);
            }
            background.AddComponent<SpriteCycleParallax>().factor = new Vector2(0.01f, 0);

            var manager = new GameObject("SelectDistrictManager").AddComponent<SelectDistrictManager>();
            manager.Content = content;
            manager.scrollRect = scroll;
            manager.musicAudioMixer = Assets.Music;

            // All six maps sit at the content's origin, on top of each other; manager.Maps ends up
            // indexed by zone number, 0 to 5.
            for (int zone = 0; zone < 6; zone++)
            {
                var map = Player.Build.Node("Map" + zone, content, 0, 0, MapWidth, Screen.height);
                var districts = Player.Build.Node("Districts", map.transform, 0, 0, MapWidth, Screen.height).transform;
                for (int i = 0; i < Places; i++)
                {
                    // Places run left to right across the 6600 px map (20 × 300 + 600): x = −3300
                    // + 300 × (i + 1), so place 0 is at −3000 and place 19 at 2700, leaving 300 px
                    // before the first place and 600 after the last. Even places sit at y −150 and
                    // odd ones at 50, in a zigzag.
                    var place = Player.Build.Node("PlaceHolder (" + i + ")", districts, -MapWidth / 2 + Spacing * (i + 1), i % 2 == 0 ? -150 : 50, 180, 180,
                        typeof(Image), typeof(Button), typeof(DistrictHandler));
                    Player.Build.Label("IndexUI", place.transform, 0, 0, 100, 100, "", persian: false);
                }
                manager.Maps.Add(map);
            }

            // Each character stands in a holder on the map, which the manager moves; drawn 30 times its size.
            foreach (var name in Characters)
            {
                var holder = Player.Build.Node(name + "Holder", content, 0, 0, 100, 100);
                // Eight by ten scaled by 30 gives a drawn size of 240 by 300; the character starts
                // hidden.
                var character = Player.Build.Node(name, holder.transform, 0, 0, 8, 10, typeof(Animator), typeof(CharacterMotion));
                character.transform.localScale = new Vector3(30, 30, 1);
                character.SetActive(false);
                // The list order is the Characters array order, so index k here is CharacterIndex
                // k.
                manager.Characters.Add((RectTransform)character.transform);

                // The first visit's intro; its button pauses it.
                var timeline = Player.Build.Node(name + "Timeline", canvas, 0, 0, Screen.width, Screen.height, typeof(PlayableDirector), typeof(TimelinePlayable));
                Player.Build.Button("Pause", timeline.transform, 840, -440, 200, 120, "توقف").Calls(timeline.GetComponent<TimelinePlayable>(), "Pause");
                timeline.SetActive(false);
                // CharactersTimelines is filled in the same loop as Characters, so both lists
                // share one index.
                manager.CharactersTimelines.Add(timeline);
            }

            Player.Build.Button("Back", canvas, -840, 440, 200, 120, "بازگشت").Calls(manager, "BackToSelectZone");
        }
    }
}
