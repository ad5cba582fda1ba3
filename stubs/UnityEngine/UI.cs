// Stand-in for the Unity engine: canvases and the UI components the scripts use (images, texts, buttons,
// toggles, input fields, sliders, scrollbars, dropdowns, scroll views, raycasters, layout, line renderer).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public Canvas rootCanvas => GetComponentsInParent<Canvas>().LastOrDefault() ?? this;
        /// <summary>The order this canvas draws in: its own when it overrides, else its root's.</summary>
        internal int EffectiveOrder => m_OverrideSorting || rootCanvas == this ? m_SortingOrder : rootCanvas.EffectiveOrder;
    }
}

namespace UnityEngine.UI
{
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender }

    public abstract class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>Marks the graphic for redrawing; this host draws nothing, so there is nothing to do.</summary>
        public virtual void SetAllDirty() { }
        public virtual void Rebuild(CanvasUpdate update) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_AlphaHitTestMinimumThreshold;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float alphaHitTestMinimumThreshold { get => m_AlphaHitTestMinimumThreshold; set => m_AlphaHitTestMinimumThreshold = value; }
        /// <summary>Sizes the rect to the sprite's pixels.</summary>
        public void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set => m_HorizontalOverflow = value; }

        /// <summary>Estimated: characters half the font size wide, wrapped by words at the rect's width,
        /// lines 1.2 font sizes high.</summary>
        public float preferredHeight
        {
            get
            {
                float charWidth = m_FontSize * 0.5f, width = rectTransform != null ? rectTransform.sizeDelta.x : 0;
                int lines = 0;
                foreach (var paragraph in m_Text.Split('\n'))
                {
                    lines++;
                    float x = 0;
                    foreach (var word in paragraph.Split(' '))
                    {
                        float w = word.Length * charWidth;
                        if (x > 0 && m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0 && x + charWidth + w > width) { lines++; x = w; }
                        else x += (x > 0 ? charWidth : 0) + w;
                    }
                }
                return lines * m_FontSize * 1.2f;
            }
        }
    }

    public class Selectable : Behaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>
        /// Reads only this component's flag, while Unity also turns it off inside a CanvasGroup
        /// that is not interactable.
        /// </summary>
        public bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        void Press() { if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke(); }
        /// <summary>
        /// The click's button is ignored, so any button presses, while Unity's Button reacts only
        /// to the left one.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => Press();
        public void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        /// <summary>
        /// As with Button, any pointer button flips the toggle here, where Unity's Toggle takes
        /// only the left one.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) isOn = !isOn; }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public bool isFocused => EventSystem.s_Selected == gameObject;
        public string text
        {
            get => m_Text;
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; m_OnValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value, m_MinValue, m_MaxValue = 1;
        /// <summary>
        /// Clamps without raising any event, while Unity's Slider invokes onValueChanged when the
        /// value changes.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Raises no event, unlike Unity's Scrollbar, which invokes onValueChanged on a change.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class OptionData { public string text; public OptionData(string text) { this.text = text; } }
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] Text m_CaptionText;
        public List<OptionData> options => m_Options;
        public Text captionText { get => m_CaptionText; set => m_CaptionText = value; }
        public void AddOptions(List<string> options) { m_Options.AddRange(options.Select(o => new OptionData(o))); Refresh(); }
        /// <summary>Clamped to the options; the caption shows the chosen option.</summary>
        public int value
        {
            get => m_Value;
            // No onValueChanged event is raised here, unlike Unity's Dropdown.
            set { m_Value = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1)); Refresh(); }
        }
        void Refresh() { if (m_CaptionText != null && m_Value < m_Options.Count) m_CaptionText.text = m_Options[m_Value].text; }
    }

    /// <summary>A scroll view: dragging moves its content sideways by the drag (no inertia, elasticity or bars).</summary>
    public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler
    {
        public RectTransform content;
        Vector2 m_ContentStart;

        public void OnBeginDrag(PointerEventData eventData) => m_ContentStart = content.anchoredPosition;

        public void OnDrag(PointerEventData eventData) =>
            content.anchoredPosition = new Vector2(m_ContentStart.x + eventData.position.x - eventData.pressPosition.x, content.anchoredPosition.y);
    }

    /// <summary>Hits the running raycast-target graphics of its canvas (not those of canvases nested in it) under a point.</summary>
    public class GraphicRaycaster : Behaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            int depth = 0;
            var order = new Dictionary<GameObject, int>();
            void Number(Transform t) { order[t.gameObject] = depth++; foreach (var c in t.m_Children) Number(c); }
            foreach (var r in Engine.Roots) Number(r.transform);
            void Walk(Transform t)
            {
                if (!t.gameObject.activeInHierarchy) return;
                if (t != canvas.transform && t.GetComponent<Canvas>() != null) return;
                var g = t.GetComponent<Graphic>();
                // Only the rect is tested, so an Image's alphaHitTestMinimumThreshold has no
                // effect, unlike Unity, where pixels under that alpha let the pointer through.
                if (g != null && g.isActiveAndEnabled && g.raycastTarget && g.rectTransform != null && g.rectTransform.Contains(eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = t.gameObject, depth = order[t.gameObject], sortingOrder = canvas.EffectiveOrder });
                foreach (var c in t.m_Children.ToList()) Walk(c);
            }
            Walk(canvas.transform);
        }
    }

    /// <summary>
    /// Spacing is only stored, and children are not placed in a row as Unity's layout group would
    /// do.
    /// </summary>
    public class HorizontalLayoutGroup : Behaviour
    {
        [SerializeField] float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    /// <summary>An outline drawn around a graphic while enabled.</summary>
    public class Outline : Behaviour { }
}

namespace UnityEngine.UI.Extensions
{
    /// <summary>A line through points in the local space of its rect.</summary>
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] List<Vector2> m_Points = new List<Vector2>();
        public List<Vector2> Points => m_Points;
        public void AddPoint(Vector2 point) => m_Points.Add(point);
    }
}
