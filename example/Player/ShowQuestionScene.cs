// The Player: the ShowQuestion scene (one district's questions) and the question-type prefabs its managers load.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    static class ShowQuestionScene
    {
        public static void Build()
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            // TypeG and TypeR look the event system up among the canvas' parents.
            var canvasObject = Player.Build.Canvas("Canvas");
            canvasObject.AddComponent<EventSystem>();
            var canvas = canvasObject.transform;

            var backgrounds = new GameObject[6];
            for (int i = 0; i < 6; i++) backgrounds[i] = Player.Build.Node("Background" + i, canvas, 0, 0, Screen.width, Screen.height);
            var characters = new Animator[4];
            for (int i = 0; i < 4; i++) characters[i] = Player.Build.Node("Character" + i, canvas, -780, -330, 300, 400, typeof(Animator)).GetComponent<Animator>();

            // The question managers become its children; it clears them between questions.
            var qm = Player.Build.Node("QuestionManager", canvas, 0, 0, Screen.width, Screen.height, typeof(AudioSource), typeof(AudioSource), typeof(QuestionManager)).GetComponent<QuestionManager>();
            qm.Backgrounds.AddRange(backgrounds);
            qm.CharacterAnimators.AddRange(characters);
            qm.InfoText = Player.Build.Label("InfoText", canvas, 0, 480, 600, 80, "", false);
            qm.OriginalQIDText = Player.Build.Label("OriginalQIDText", canvas, 500, 480, 300, 80, "", false);

            // The win popup: FadeIn shows it, its Next button fades it out, and the end of FadeOut shows the next question.
            qm.WinPopUp = Player.Build.Node("WinPopUp", canvas, 0, 0, Screen.width, Screen.height, typeof(Animator), typeof(WinPopUp));
            qm.WinPopUp.GetComponent<WinPopUp>().manager = qm;
            var popup = qm.WinPopUp.GetComponent<Animator>();
            popup.AddClipEvent("FadeOut", 0.5f, "AnimationFinished");
            // Off the screen until it fades in.
            qm.WinPopUp.transform.localPosition = new Vector3(0, -Screen.height);
            popup.AddTransition("FadeIn", "Shown");
            popup.AddTransition("FadeOut", "Hidden");
            popup.AddBehaviour("Shown", new Slide { y = 0 });
            popup.AddBehaviour("Hidden", new Slide { y = -Screen.height });
            Player.Build.Button("Next", qm.WinPopUp.transform, 0, -440, 300, 100).Calls(qm, "PopUpNextOnClick");

            // Covers the questions and the popup while the guide speaks.
            qm.Gaurd = Player.Build.Image("Gaurd", canvas, 0, 0, Screen.width, Screen.height).gameObject;
            qm.Gaurd.SetActive(false);
            qm.ReplayButton = Player.Build.Button("Replay", canvas, 840, 460, 150, 120).Calls(qm, "Replay");
            Player.Build.Button("Back", canvas, -840, 460, 150, 120).Calls(qm, "BackToSelectDistrict");
        }

        public static void Prefabs()
        {
            Engine.RegisterResource("General/GoodChoice", Assets.Clip("GoodChoice", 0.5f));
            Engine.RegisterResource("General/BadChoice", Assets.Clip("BadChoice", 0.5f));
            Engine.RegisterResource("General/Win", Assets.Clip("Win", 1));

            Question<TypeAManager, TypeAElement>("A", typeof(Button), typeof(AudioSource), typeof(Animator));
            Question<TypeCManager, TypeCElement>("C", typeof(Button), typeof(AudioSource), typeof(Animator));
            Question<TypeFManager, TypeFElement>("F", typeof(Button));
            Question<TypeLManager, TypeLElement>("L", typeof(Button), typeof(AudioSource), typeof(Animator));
            Question<TypeQManager, TypeQElement>("Q", typeof(Button), typeof(AudioSource), typeof(Animator));
            // The outline marks the tile picked first for a swap.
            Question<TypeHManager, TypeHElement>("H", typeof(Button), typeof(Outline)).GetComponent<Outline>().enabled = false;
            Manager<TypeZManager>("Z");
            Engine.Prefab("QuestionTypes/TypeZ/TypeZElementObject", () =>
            {
                var go = Player.Build.Node("TypeZElementObject", null, 0, 0, 100, 100, typeof(Image), typeof(TypeZElement));
                Player.Build.Button("Button", go.transform, 0, 0, 100, 100);
                return go;
            });

            // The keypad question: digit, Clear and Confirm keys, and the box showing the typed number.
            Engine.Prefab("QuestionTypes/TypeO/TypeOElementObject", () => Player.Build.Node("TypeOElementObject", null, 0, 0, 100, 100, typeof(Image), typeof(TypeOElement)));
            Manager<TypeOManager>("O", (m, t) =>
            {
                m.Keyboard = Player.Build.Node("Keyboard", t, 0, -300, 1700, 120);
                var keys = new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "Clear", "Confirm" };
                for (int i = 0; i < keys.Length; i++) Player.Build.Button(keys[i], m.Keyboard.transform, -770 + 140 * i, 0, 120, 120).Calls(m, "Input_Key", keys[i]);
                m.InputObject = Player.Build.Image("InputObject", t, 0, 0, 100, 100).gameObject;
                m.InputTextObject = Player.Build.Label("Text", m.InputObject.transform, 0, 0, 300, 150, "", false);
            });

            // The drag and trace question types.
            Question<TypeBManager, TypeBElement>("B", typeof(Animator));
            // The line drawn between a matched pair: its pivot sits at its left end, where it starts.
            Engine.Prefab("QuestionTypes/TypeB/Line", () =>
            {
                var go = Player.Build.Node("Line", null, 0, 0, 0, 10, typeof(Image), typeof(Line));
                ((RectTransform)go.transform).pivot = new Vector2(0, 0.5f);
                return go;
            });
            Question<TypeIManager, TypeIElement>("I", typeof(AudioSource), typeof(Animator));
            Trace<TypeGManager, TypeGPathElement, TypeGPointElement, TypeGFinishedElement>("G", (m, o) => { m.LineObject = o[0]; m.PathesObject = o[1]; m.PointsObject = o[2]; m.FinishedObject = o[3]; m.SymbolObject = o[4]; });
            Trace<TypeRManager, TypeRPathElement, TypeRPointElement, TypeRFinishedElement>("R", (m, o) => { m.LineObject = o[0]; m.PathesObject = o[1]; m.PointsObject = o[2]; m.FinishedObject = o[3]; m.SymbolObject = o[4]; });
            // The touch marks TypeG puts on the canvas: pictures only, they catch no taps.
            Engine.Prefab("QuestionTypes/TypeG/TypeGCursor", () =>
            {
                var mark = Player.Build.Image("TypeGCursor", null, 0, 0, 60, 60);
                mark.raycastTarget = false;
                return mark.gameObject;
            });
        }

        /// <summary>A tracing question: its manager with the drawn line and the parents of paths, points and finished
        /// pictures, and the symbol; and its path, point and finished-picture elements.</summary>
        static void Trace<TManager, TPath, TPoint, TFinished>(string type, Action<TManager, GameObject[]> bind) where TManager : Component
        {
            Manager<TManager>(type, (m, t) =>
            {
                GameObject Part(string name, params Type[] parts) => Player.Build.Node(name, t, 0, 0, Screen.width, Screen.height, parts);
                bind(m, new[] { Part("LineObject", typeof(UILineRenderer)), Part("PathesObject"), Part("PointsObject"), Part("FinishedObject"), Part("SymbolObject", typeof(Image)) });
            });
            foreach (var t in new[] { typeof(TPath), typeof(TPoint), typeof(TFinished) })
                Engine.Prefab("QuestionTypes/Type" + type + "/" + t.Name, () => Player.Build.Node(t.Name, null, 0, 0, 100, 100, typeof(Image), t));
        }

        /// <summary>A question type's manager, the screen's size; parts adds the objects its fields name.</summary>
        static void Manager<TManager>(string type, Action<TManager, Transform> parts = null) where TManager : Component =>
            Engine.Prefab("QuestionTypes/Type" + type + "/Type" + type + "Manager", () =>
            {
                var go = Player.Build.Node("Type" + type + "Manager", null, 0, 0, Screen.width, Screen.height, typeof(TManager));
                parts?.Invoke(go.GetComponent<TManager>(), go.transform);
                return go;
            });

        /// <summary>A question's manager and its element: a picture with the element's script and parts.</summary>
        static GameObject Question<TManager, TElement>(string type, params Type[] parts) where TManager : Component where TElement : Component
        {
            Manager<TManager>(type);
            return Engine.Prefab("QuestionTypes/Type" + type + "/Type" + type + "ElementObject", () =>
            {
                var go = Player.Build.Node("Type" + type + "ElementObject", null, 0, 0, 100, 100, typeof(Image));
                foreach (var p in parts) go.AddComponent(p);
                go.AddComponent<TElement>();
                return go;
            });
        }
    }
}
