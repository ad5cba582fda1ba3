/*
 * Holds one picture of a matching question and forwards pointer events to a TypeBManager. The
 * first Initial copies the ID, partner ID, pictures and position from the question data. The
 * second Initial adds an EventTrigger whose begin-drag, drag, end-drag, enter and exit entries
 * call the manager. After a correct match, the manager calls SetSelectedState and the animation
 * triggers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TypeBElement : MonoBehaviour
{
    public Sprite Picture;
    public Vector2 Position;
    public Sprite OnSelectPicture;

    public int ElementID;
    public int DestinationElementID;

    public void Initial(QuestionTypeB.TypeBElement q)
    {
        // ElementID names this element. DestinationElementID is the ID of its partner, and the
        // manager treats -1 as no partner.
        ElementID = q.ElementID;
        Picture = q.Picture.sprite;
        Position = q.Position;
        OnSelectPicture = q.OnSelectedPicture.sprite;
        DestinationElementID = q.DestinationElementID;
        GetComponent<Image>().sprite = Picture;
        GetComponent<Image>().SetNativeSize();
        GetComponent<RectTransform>().localPosition = Position;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    public void Initial(TypeBManager manager)
    {
        // SetSelectedState disables the EventTrigger it finds on this object, so this overload
        // must have run before a match.
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry startDrag = new EventTrigger.Entry
        {
            eventID = EventTriggerType.BeginDrag
        };
        // Begin drag passes this element so the manager knows where the line starts; drag and end
        // drag pass only the event data.
        startDrag.callback.AddListener((eventData) => { manager.OnBeginDrag(eventData,this); });
        trigger.triggers.Add(startDrag);

        EventTrigger.Entry dragEvents = new EventTrigger.Entry
        {
            eventID = EventTriggerType.Drag
        };
        dragEvents.callback.AddListener((eventData) => { manager.OnDrag(eventData); });
        trigger.triggers.Add(dragEvents);

        EventTrigger.Entry DropEvent = new EventTrigger.Entry
        {
            eventID = EventTriggerType.EndDrag
        };
        DropEvent.callback.AddListener((eventData) => { manager.OnEndDrag(eventData); });
        trigger.triggers.Add(DropEvent);

        EventTrigger.Entry PointerEnterEvent = new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerEnter
        };
        // Enter and exit tell the manager which element the pointer is over; that element becomes
        // the end of the line when the drag is released.
        PointerEnterEvent.callback.AddListener((eventData) => { manager.PointerEnter(this); });
        trigger.triggers.Add(PointerEnterEvent);

        EventTrigger.Entry PointerExitEvent = new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerExit
        };
        PointerExitEvent.callback.AddListener((eventData) => { manager.PointerExit(this); });
        trigger.triggers.Add(PointerExitEvent);
    }
    /// <summary>
    /// Marks a matched element and turns off its EventTrigger so it can no longer start or end a
    /// drag; the hover flag is cleared here, since no pointer exit reaches it afterwards.
    /// </summary>
    public void SetSelectedState(TypeBManager manager)
    {
        EventTrigger trigger = gameObject.GetComponent<EventTrigger>();

        // The selected picture is optional; without one the element keeps its current sprite.
        if (OnSelectPicture != null)
        {
            GetComponent<Image>().sprite = OnSelectPicture;
            GetComponent<Image>().SetNativeSize();
            GetComponent<RectTransform>().localScale = Vector3.one;
        }
        trigger.enabled = false;
        PlayPointerExitAnimation();
    }

    public void PlayTrueAnimation()
    {
        GetComponent<Animator>().SetTrigger("TrueAnim");
    }

    public void PlayWrongAnimation()
    {
        GetComponent<Animator>().SetTrigger("WrongAnim");
    }

    /// <summary>
    /// The Animator's Scale parameter is 1 while hovered and 0 otherwise.
    /// </summary>
    public void PlayPointerEnterAnimation()
    {
        GetComponent<Animator>().SetFloat("Scale", 1);
    }

    public void PlayPointerExitAnimation()
    {
        GetComponent<Animator>().SetFloat("Scale", 0);
    }
}
