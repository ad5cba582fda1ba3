// Stand-in for the Unity engine: UnityEvents, and the event system that turns the pointer (Input) into
// UI events: enter/exit, down/up/click, selection, begin drag/drag/drop/end drag, and submit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>A call set up in the scene (target, method, fixed arguments); Instantiate points it at the clone.</summary>
        sealed class PersistentCall { public Object target; public string method; public object[] args; }

        [NonSerialized] readonly List<PersistentCall> m_Persistent = new List<PersistentCall>();
        [NonSerialized] protected readonly List<Delegate> m_Calls = new List<Delegate>();

        /// <summary>Host API: binds a method by name, as a scene binds a button to a script's method.
        /// With no fixed arguments, the event's own arguments are passed.</summary>
        public void AddPersistentListener(Object target, string method, params object[] args) =>
            m_Persistent.Add(new PersistentCall { target = target, method = method, args = args });


        protected void InvokeAll(params object[] eventArgs)
        {
            foreach (var p in m_Persistent.ToList())
            {
                if (!p.target) continue;
                var args = p.args.Length > 0 ? p.args : eventArgs;
                var m = p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == p.method && x.GetParameters().Length == args.Length)
                    ?? throw new MissingMethodException(p.target.GetType().Name, p.method);
                try { m.Invoke(p.target, args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
            foreach (var d in m_Calls.ToList())
            {
                try { d.DynamicInvoke(eventArgs); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
        }

        internal UnityEventBase Clone(Dictionary<object, object> map)
        {
            var c = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var p in m_Persistent)
            {
                Engine.CloneValue(p.target, map, out var target);
                var args = p.args.Select(a => { Engine.CloneValue(a, map, out var x); return x; }).ToArray();
                c.m_Persistent.Add(new PersistentCall { target = (Object)target, method = p.method, args = args });
            }
            return c;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void Invoke() => InvokeAll();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub; Unity keeps it, and BaseEventData's
        /// selectedObject and currentInputModule read through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        internal bool eligibleForClick;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth;
        public int sortingOrder;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, BeginDrag, EndDrag, Select, Deselect, Submit }

    /// <summary>Calls its entries' callbacks for the pointer events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, ISelectHandler, IDeselectHandler, ISubmitHandler
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }

        public List<Entry> triggers = new List<Entry>();

        void Run(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.Where(e => e.eventID == id).ToList()) e.callback.Invoke(data);
        }
        public void OnPointerEnter(PointerEventData d) => Run(EventTriggerType.PointerEnter, d);
        public void OnPointerExit(PointerEventData d) => Run(EventTriggerType.PointerExit, d);
        public void OnPointerDown(PointerEventData d) => Run(EventTriggerType.PointerDown, d);
        public void OnPointerUp(PointerEventData d) => Run(EventTriggerType.PointerUp, d);
        public void OnPointerClick(PointerEventData d) => Run(EventTriggerType.PointerClick, d);
        public void OnBeginDrag(PointerEventData d) => Run(EventTriggerType.BeginDrag, d);
        public void OnDrag(PointerEventData d) => Run(EventTriggerType.Drag, d);
        public void OnEndDrag(PointerEventData d) => Run(EventTriggerType.EndDrag, d);
        public void OnDrop(PointerEventData d) => Run(EventTriggerType.Drop, d);
        public void OnSelect(BaseEventData d) => Run(EventTriggerType.Select, d);
        public void OnDeselect(BaseEventData d) => Run(EventTriggerType.Deselect, d);
        public void OnSubmit(BaseEventData d) => Run(EventTriggerType.Submit, d);
    }

    /// <summary>Turns the pointer into UI events at the start of each frame, as a touch input module does.</summary>
    public class EventSystem : Behaviour
    {
        /// <summary>
        /// A fixed constant in this stub, whereas Unity's EventSystem.pixelDragThreshold is a
        /// settable per-instance value that starts at 10.
        /// </summary>
        public const float pixelDragThreshold = 10;
        public static EventSystem current => Engine.Live().OfType<EventSystem>().FirstOrDefault();
        internal static GameObject s_Selected;
        static PointerEventData s_Pointer;

        public GameObject currentSelectedGameObject => s_Selected ? s_Selected : null;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == s_Selected) return;
            var data = new BaseEventData(this);
            var old = s_Selected;
            s_Selected = selected;
            if (old) Send<IDeselectHandler>(old, h => h.OnDeselect(data));
            if (selected) Send<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        /// <summary>Every hit of the running raycasters under the point, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (var r in Engine.Live().OfType<GraphicRaycaster>().ToList()) r.Raycast(eventData, raycastResults);
            raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }

        static bool Handles(Component c) => !(c is Behaviour b) || b.isActiveAndEnabled;

        /// <summary>The object itself or its nearest parent with a running handler of T.</summary>
        public static GameObject GetEventHandler<T>(GameObject go)
        {
            for (var t = go ? go.transform : null; t != null; t = t.parent)
                if (t.gameObject.m_Components.OfType<T>().Any(h => Handles((Component)(object)h))) return t.gameObject;
            return null;
        }

        static bool Send<T>(GameObject go, Action<T> call)
        {
            if (!go) return false;
            bool any = false;
            foreach (var h in go.m_Components.OfType<T>().ToList())
            {
                if (!Handles((Component)(object)h)) continue;
                any = true;
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }

        static GameObject SendUp<T>(GameObject go, Action<T> call)
        {
            var h = GetEventHandler<T>(go);
            Send(h, call);
            return h;
        }

        static void EnterExit(PointerEventData data, GameObject over)
        {
            if (data.pointerEnter == over) return;
            var oldChain = Chain(data.pointerEnter);
            var newChain = Chain(over);
            foreach (var t in oldChain.Where(t => !newChain.Contains(t))) Send<IPointerExitHandler>(t, h => h.OnPointerExit(data));
            data.pointerEnter = over;
            foreach (var t in Enumerable.Reverse(newChain).Where(t => !oldChain.Contains(t))) Send<IPointerEnterHandler>(t, h => h.OnPointerEnter(data));
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (var t = go ? go.transform : null; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }

        /// <summary>The topmost object under a screen point.</summary>
        public static GameObject Hit(Vector2 position)
        {
            var es = current;
            if (es == null) return null;
            var results = new List<RaycastResult>();
            es.RaycastAll(new PointerEventData(es) { position = position }, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        internal static void ProcessInput()
        {
            var es = current;
            if (es == null) return;
            Vector2 pos = Input.mousePosition;
            var data = s_Pointer ?? (s_Pointer = new PointerEventData(es) { position = pos });
            data.delta = pos - data.position;
            data.position = pos;
            bool down = Input.GetMouseButtonDown(0), held = Input.GetMouseButton(0), up = Input.GetMouseButtonUp(0);
            if (down || held || up)
            {
                var over = Hit(pos);
                if (down)
                {
                    data.pressPosition = pos;
                    data.eligibleForClick = true;
                    data.dragging = false;
                    EnterExit(data, over);
                    data.pointerPress = SendUp<IPointerDownHandler>(over, h => h.OnPointerDown(data)) ?? GetEventHandler<IPointerClickHandler>(over);
                    var selectable = over ? over.GetComponentInParent<Selectable>() : null;
                    es.SetSelectedGameObject(selectable != null && selectable.IsInteractable() ? selectable.gameObject : null);
                    // Unity also sends OnInitializePotentialDrag to the drag handler at this
                    // point; this stub has no such handler interface and sends nothing.
                    data.pointerDrag = GetEventHandler<IDragHandler>(over);
                }
                else if (held)
                {
                    EnterExit(data, over);
                    if (data.pointerDrag && data.delta != Vector2.zero)
                    {
                        // When a drag begins, this stub only cancels the click; Unity's pointer
                        // input modules also send OnPointerUp to the pressed object at that moment
                        // if it differs from the drag target, then clear pointerPress, so the
                        // release later sends that object no pointer up.
                        if (!data.dragging && (pos - data.pressPosition).magnitude >= pixelDragThreshold)
                        {
                            Send<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                            data.dragging = true;
                            data.eligibleForClick = false;
                        }
                        if (data.dragging) Send<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
                    }
                }
                if (up)
                {
                    Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    if (data.eligibleForClick && data.pointerPress && data.pointerPress == GetEventHandler<IPointerClickHandler>(over))
                        Send<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
                    if (data.pointerDrag && data.dragging)
                    {
                        SendUp<IDropHandler>(over, h => h.OnDrop(data));
                        Send<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
                    }
                    data.pointerPress = data.pointerDrag = null;
                    data.dragging = false;
                    EnterExit(data, null);
                }
            }
            if (Input.GetKeyDown(KeyCode.Return) && s_Selected)
                Send<ISubmitHandler>(s_Selected, h => h.OnSubmit(new BaseEventData(es)));
        }

        /// <summary>Back while the phone's keyboard is up closes it, leaving no field selected.</summary>
        internal static void EndFrame()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && TouchScreenKeyboard.visible) s_Selected = null;
        }

        internal static void Reset() { s_Selected = null; s_Pointer = null; }
    }
}
