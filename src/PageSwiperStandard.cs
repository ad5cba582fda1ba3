/*
 * Unity UI pager that slides this object, holding its direct child pages, by one fixed page
 * distance per step while tracking the page index. Start sets the step from the parent's scale and
 * the layout spacing to -3000. Drags and the Goto methods then shift the saved panel location by
 * that step and ease toward it. Each index change fires OnPageUpdateEvent, whose listener sets
 * both arrows' interactable state from the index.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class PageSwiperStandard : MonoBehaviour, IDragHandler, IEndDragHandler
{

    public UnityEvent OnPageUpdateEvent = new UnityEvent();

    public int LastPageIndex { get; protected set; }
    public int pIndex { get; protected set; }

    public float percentThreshold = 0.2f;
    public float Easing = 0.5f;

    /// <summary>
    /// Rest position for drags and the base from which every step is added; it changes only when a
    /// step is committed.
    /// </summary>
    private Vector3 panelLocation;

    public RectTransform[] Pages;


    [SerializeField]
    private float pagesDistance;

    public Vector3 PanelLocation
    {
        get
        {
            return panelLocation;
        }
        set
        {
            panelLocation = value;
        }
    }

    public float PagesDistance
    {
        get
        {
            return pagesDistance;
        }
    }



    [Header("Page control arrows")]
    public Button NextPageArrow;
    public Button PrevPageArrow;

    protected void Awake()
    {
        // Only direct children count as pages, in hierarchy order.
        Pages = GetComponentsInChildren<RectTransform>().Where(x => x.transform.parent == this.transform).ToArray();
        LastPageIndex = Pages.Length - 1;
    }

    private void Start()
    {

        if (OnPageUpdateEvent == null)
        {
            OnPageUpdateEvent = new UnityEvent();
        }

        // OnPageUpdate reads both arrow buttons without checks, so both must be assigned.
        OnPageUpdateEvent.AddListener(OnPageUpdate);

        panelLocation = transform.position;

        // The climb always ends at a non-null root when there is a parent, so the distance becomes
        // 3000 times the parent's world x scale, for example 3000 * 0.5 = 1500. With no parent it
        // stays 3000.
        Transform canvasTransform = transform.parent;
        while (canvasTransform && canvasTransform.parent) canvasTransform = canvasTransform.parent;
        pagesDistance = canvasTransform ? 3000f * (transform.parent.lossyScale.x) : 3000f;

        // Requires a HorizontalLayoutGroup on this object; without one, GetComponent returns null
        // and this line throws.
        GetComponent<HorizontalLayoutGroup>().spacing = -3000f;

        pIndex = 0;
        OnPageUpdate();

    }

    public void OnPageUpdate()
    {
        // A single page (LastPageIndex 0) takes this first branch, leaving Prev enabled.
        if (pIndex >= LastPageIndex)
        {
            NextPageArrow.interactable = false;
            PrevPageArrow.interactable = true;
        }
        else if (pIndex <= 0)
        {
            PrevPageArrow.interactable = false;
            NextPageArrow.interactable = true;
        }
        else
        {
            NextPageArrow.interactable = true;
            PrevPageArrow.interactable = true;
        }
    }

    //drag and EndDrag event function
    public void OnDrag(PointerEventData data)
    {
        float difference = data.pressPosition.x - data.position.x;
        transform.position = panelLocation - new Vector3(difference, 0, 0);
    }
    public void OnEndDrag(PointerEventData data)
    {
        // Fraction of screen width: on a 1080 px screen with threshold 0.2, a drag of 216 px or
        // more counts.
        float percentage = (data.pressPosition.x - data.position.x) / Screen.width;

        if (Mathf.Abs(percentage) >= percentThreshold)
        {
            Vector3 newLocation = panelLocation;
            // A leftward drag (positive) steps back and moves the panel by minus one distance. A
            // rightward drag steps forward by plus one distance.
            if (percentage > 0 && pIndex > 0)
            {
                pIndex -= 1;
                if (OnPageUpdateEvent != null)
                {
                    OnPageUpdateEvent.Invoke();
                }

                newLocation += new Vector3(-PagesDistance, 0, 0);
            }
            else if (percentage < 0 && pIndex < LastPageIndex)
            {
                pIndex += 1;
                if (OnPageUpdateEvent != null)
                {
                    OnPageUpdateEvent.Invoke();
                }
                newLocation += new Vector3(PagesDistance, 0, 0);

            }
            // When the threshold is met but an end blocks the step, newLocation still equals
            // panelLocation and the panel just eases back.
            StartCoroutine(SmoothMove(transform.position, newLocation, Easing));
            panelLocation = newLocation;
        }
        else
        {
            StartCoroutine(SmoothMove(transform.position, panelLocation, Easing));
        }

    }


    //Next button event function
    public void GotoNextPage()
    {
        Vector3 newLocation = PanelLocation;
        if (pIndex < LastPageIndex)
        {
            pIndex += 1;
            // One step forward adds one distance, the same as a rightward drag in OnEndDrag.
            newLocation += new Vector3(PagesDistance, 0, 0);
            StartCoroutine(SmoothMove(transform.position, newLocation, Easing));

            if (OnPageUpdateEvent != null)
            {
                OnPageUpdateEvent.Invoke();
            }
            PanelLocation = newLocation;
        }
        else
        {
            PrevPageArrow.gameObject.SetActive(false);
        }
    }

    public void GotoPrevPage()
    {
        Vector3 newLocation = PanelLocation;
        if (pIndex > 0)
        {
            pIndex -= 1;
            newLocation += new Vector3(-PagesDistance, 0, 0);
            StartCoroutine(SmoothMove(transform.position, newLocation, Easing));
            if (OnPageUpdateEvent != null)
            {
                OnPageUpdateEvent.Invoke();
            }
            PanelLocation = newLocation;
        }
        else
        {
            // The arrow is hidden rather than disabled, and nothing in this class shows it again.
            PrevPageArrow.gameObject.SetActive(false);
        }
    }

    public IEnumerator SmoothMove(Vector3 startpos, Vector3 endpos, float seconds)
    {
        float t = 0f;
        while (t <= 1.0)
        {
            // t grows by deltaTime / seconds and SmoothStep clamps it, so the last frame sets
            // exactly endpos.
            t += Time.deltaTime / seconds;
            transform.position = Vector3.Lerp(startpos, endpos, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
    }



}
