// The Player: helpers the scene builders use to make UI objects the way the scenes hold them.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>An animation state that slides its object to a height: onto the screen or off it.</summary>
    sealed class Slide : StateMachineBehaviour
    {
        public float y;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
            animator.transform.localPosition = new Vector3(0, y);
    }

    static class Build
    {
        /// <summary>A root canvas at the screen's centre, the screen's size, with a raycaster unless told.</summary>
        public static GameObject Canvas(string name, int sortingOrder = 0, bool raycaster = true)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Canvas));
            if (raycaster) go.AddComponent<GraphicRaycaster>();
            var rt = (RectTransform)go.transform;
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            go.GetComponent<Canvas>().sortingOrder = sortingOrder;
            return go;
        }

        /// <summary>A UI object at a local position with a size.</summary>
        public static GameObject Node(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            var rt = (RectTransform)go.transform;
            rt.localPosition = new Vector3(x, y);
            rt.sizeDelta = new Vector2(w, h);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        public static GameObject Page(string name, Transform parent, bool active = false)
        {
            var go = Node(name, parent, 0, 0, Screen.width, Screen.height);
            go.SetActive(active);
            return go;
        }

        public static Image Image(string name, Transform parent, float x, float y, float w, float h, Sprite sprite = null)
        {
            var image = Node(name, parent, x, y, w, h, typeof(Image)).GetComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        /// <summary>A label that does not take taps; Persian text is shaped at start by PersianTextFixer.</summary>
        public static Text Label(string name, Transform parent, float x, float y, float w, float h, string text, bool persian = true)
        {
            var label = Node(name, parent, x, y, w, h, typeof(Text)).GetComponent<Text>();
            label.text = text;
            label.fontSize = 40;
            label.raycastTarget = false;
            if (persian) label.gameObject.AddComponent<PersianTextFixer>();
            return label;
        }

        public static Button Button(string name, Transform parent, float x, float y, float w = 300, float h = 120, string label = null)
        {
            var button = Node(name, parent, x, y, w, h, typeof(Image), typeof(Button)).GetComponent<Button>();
            if (label != null) Label("Text", button.transform, 0, 0, w, h, label);
            return button;
        }

        /// <summary>Binds a button to a script's method, as the scene does in the editor.</summary>
        public static Button Calls(this Button button, UnityEngine.Object target, string method, params object[] args)
        {
            button.onClick.AddPersistentListener(target, method, args);
            return button;
        }

        public static InputField Input(string name, Transform parent, float x, float y, float w = 600, float h = 120)
        {
            var field = Node(name, parent, x, y, w, h, typeof(Image), typeof(InputField)).GetComponent<InputField>();
            Label("Text", field.transform, 0, 0, w, h, "", false);
            return field;
        }

        public static Animator Animator(GameObject go) => go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
    }
}
