/*
 * Unity UI pager that treats the direct child rects of this object as pages and keeps only the
 * current page and its two neighbours active. Pages change by drag, by the public Goto methods, or
 * through arrow hooks that subclasses fill in. A drag shifts the whole object away from a base
 * position; on release it either pages or eases back. Each page change sets pIndex and invokes
 * OnPageUpdatedEvent, whose listener OnPageUpdated picks the new neighbours, parks them one page
 * distance to each side and refreshes which pages are active.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class PageSwiperAuto : MonoBehaviour, IDragHandler, IEndDragHandler
{

    public UnityEvent OnPageUpdatedEvent = new UnityEvent();
    public UnityEvent OnEndDragEvent = new UnityEvent();
    public UnityEvent OnDragEvent = new UnityEvent();

    public int pIndex { get; protected set; }
    public int LastPageIndex { get; protected set; }
    /// <summary>
    /// Not set anywhere here; the page count used is Pages.Length.
    /// </summary>
    public int TotalPages;

    public float PercentThreshold = 0.1f;
    public float Easing = 0.25f;

    /// <summary>
    /// Distance at which neighbours are parked and by which a one-step move offsets the container.
    /// </summary>
    [SerializeField] protected float pagesDist;
    public bool InfinitLoop;
   

    public float PagesDist
    {
        get
        {
            return pagesDist;
        }
    }

    public RectTransform[] Pages;
    protected RectTransform NextPage;
    protected RectTransform CurrentPage;
    protected RectTransform PrevPage;

    [Header("Page control arrows")]
    public Button NextPageArrow;
    public Button PrevPageArrow;


    /// <summary>
    /// Rest position for drags, taken from the outermost canvas in Start.
    /// </summary>
    protected Vector3 BasePos;
    /// <summary>
    /// Current drag offset in pixels, used by the next one-step move to continue from where the
    /// drag left the page.
    /// </summary>
    protected float difference;



    protected void Awake()
    {
        // GetComponentsInChildren also returns this object's own RectTransform and deeper
        // descendants; the filter keeps only direct children, in hierarchy order.
        Pages = GetComponentsInChildren<RectTransform>().Where(x => x.transform.parent == this.transform).ToArray();

        if (NextPageArrow)
        {
            NextPageArrow.onClick.AddListener(OnNextArrowClick);
        }
        if (PrevPageArrow)
        {
            PrevPageArrow.onClick.AddListener(OnPrevArrowClick);
        }

        // Start reads Pages[1], so at least two pages are needed.
        LastPageIndex = Pages.Length - 1;
       
    }

    protected void Start()
    {
        if (OnPageUpdatedEvent == null)
        {
            OnPageUpdatedEvent = new UnityEvent();
        }

        OnPageUpdatedEvent.AddListener(OnPageUpdated);

        // GetComponentsInParent lists from this object upward, so the last entry is the outermost
        // canvas.
        Canvas[] c = GetComponentsInParent<Canvas>();
        Canvas mainCanvas = c[c.Length - 1];
        BasePos = mainCanvas.transform.position; 

        // Initial neighbours wrap as in loop mode. GotoPage(0) with pIndex still 0 only invokes
        // the event, whose listener then recomputes them for the chosen mode.
        CurrentPage = Pages[0];
        PrevPage = Pages[LastPageIndex];
        NextPage = Pages[1];
        GotoPage(0);
        if (OnPageUpdatedEvent != null)
        {
            OnPageUpdatedEvent.Invoke();
        }
    }

    /// <summary>
    /// Does nothing unless both arrows are assigned. The last-page test comes first, so with a
    /// single page (LastPageIndex 0) Next is disabled and Prev enabled.
    /// </summary>
    protected void ControlArrows()
    {
        if (PrevPageArrow && NextPageArrow)
        {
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
    }

    public virtual void OnPageUpdated()
    {

        if (InfinitLoop)
        {
            // Wraps at both ends: with 5 pages, page 0 has neighbours 4 and 1, and page 4 has 3
            // and 0.
            PrevPage = (pIndex == 0) ? Pages[LastPageIndex] : Pages[pIndex - 1];
            NextPage = (pIndex == LastPageIndex) ? Pages[0] : Pages[pIndex + 1];
        }
        else
        {

            ControlArrows();
           
            // Both neighbours are set at the ends too, since a jump from GotoPage leaves the old
            // ones in place.
            if (pIndex == LastPageIndex)
            {
                NextPage = null;
                PrevPage = Pages[pIndex - 1];
            }
            else if (pIndex == 0)
            {
                PrevPage = null;
                NextPage = Pages[pIndex + 1];
            }
            else 
            {
                NextPage = Pages[pIndex + 1];
                PrevPage = Pages[pIndex - 1];
            }
        }
        // The next page is parked one distance to the left and the previous one to the right, so a
        // rightward drag brings the next page in.
        if (NextPage) NextPage.localPosition = new Vector3(-pagesDist, 0, 0);
        if (PrevPage) PrevPage.localPosition = new Vector3(pagesDist, 0, 0);

        SetPagesActivity();
    }

    //drag and EndDrag event function
    public void OnDrag(PointerEventData data)
    {
        if (OnDragEvent != null)
        {
            OnDragEvent.Invoke();
        }
        // Positive when the pointer has moved left of its press point; the object follows the
        // pointer from BasePos.
        difference = data.pressPosition.x - data.position.x;

        transform.position = BasePos - new Vector3(difference, 0, 0);
    }
    public void OnEndDrag(PointerEventData data)
    {
        if (OnEndDragEvent != null)
        {
            OnEndDragEvent.Invoke();
        }
        // Drag length as a fraction of screen width. On a 1000 px screen with threshold 0.1, a 100
        // px drag pages and a 99 px drag eases back to BasePos.
        float percentage = (data.pressPosition.x - data.position.x) / Screen.width;
        if (Mathf.Abs(percentage) >= PercentThreshold)
        {
            // A rightward drag gives a negative value and goes to the next page.
            if (percentage < 0)
            {
                GotoNextPage();
            }
            else if (percentage > 0)
            {
                GotoPrevPage();
            }
        }
        else
        {
            StartCoroutine(SmoothMove(transform.position, BasePos, Easing));
        }
    }
    /// <summary>
    /// Empty hooks wired to the arrow buttons in Awake, for subclasses to override.
    /// </summary>
    protected virtual void OnNextArrowClick() { }
    protected virtual void OnPrevArrowClick() { }
    /// <summary>
    /// go to selected page from next page  
    /// </summary>
    public void GotoNextPage()
    {
        // At the last page without looping, the content just eases back to BasePos.
        if (pIndex != LastPageIndex || InfinitLoop)
        {
            // Places the container so the incoming page, re-centred at local x 0 below, stays
            // where the drag left it. With PagesDist 3000 and a 400 px drag, x is -2600, and the
            // ease then carries it in.
            transform.localPosition = new Vector3(-(PagesDist - Mathf.Abs(difference)), 0, 0);

            {
                PrevPage = CurrentPage;
                CurrentPage = NextPage;
                CurrentPage.localPosition = new Vector3(0, CurrentPage.localPosition.y, CurrentPage.localPosition.z);
            }
            StartCoroutine(SmoothMove(transform.position, transform.root.position, Easing));

            // The loop has no break, so if a page appeared twice the last match would win.
            for (int i = 0; i <= Pages.Length - 1; i++)
            {
                if (CurrentPage == Pages[i])
                {
                    pIndex = i;
                }
            }

            // The listener recomputes both neighbours from the new pIndex. Without it, PrevPage
            // and NextPage keep their values from before the move.
            if (OnPageUpdatedEvent != null)
            {
                OnPageUpdatedEvent.Invoke();
            }

            // Cleared so a later arrow or GotoPage move does not reuse the offset of this drag.
            difference = 0f;
            SetPagesActivity();
        }
        else StartCoroutine(SmoothMove(transform.position, BasePos, Easing));
    }
    /// <summary>
    /// go to selected page from previous page
    /// </summary>
    public void GotoPrevPage()
    {
        if (pIndex != 0 || InfinitLoop)
        {
            // Mirror of GotoNextPage: the container starts on the right, by the distance still
            // left after the drag.
            transform.localPosition = new Vector3(PagesDist - Mathf.Abs(difference), 0, 0);

            {
                NextPage = CurrentPage;
                CurrentPage = PrevPage;
                CurrentPage.localPosition = new Vector3(0,  CurrentPage.localPosition.y, CurrentPage.localPosition.z);
            }
            StartCoroutine(SmoothMove(transform.position, transform.root.position, Easing));

            for (int i = 0; i <= Pages.Length - 1; i++)
            {
                if (CurrentPage == Pages[i])
                {
                    pIndex = i;
                }
            }

            if (OnPageUpdatedEvent != null)
            {
                OnPageUpdatedEvent.Invoke();
            }

            difference = 0f;
            SetPagesActivity();
        }
        else StartCoroutine(SmoothMove(transform.position, BasePos, Easing));
    }

    public void GotoPage(int targetPageIndex)
    {
        // Out-of-range targets fall back to page 0.
        if (targetPageIndex >= 0 && targetPageIndex <= LastPageIndex)
        {
            Vector3 rootPosition = transform.root.position;
            if (targetPageIndex > pIndex)
            {
                // Any page is reached in one jump by installing it as the neighbour and reusing
                // the one-step move. For example, going from page 1 to 4 makes page 4 the
                // NextPage.
                NextPage = Pages[targetPageIndex];
                GotoNextPage();
            }
            else if (targetPageIndex < pIndex)
            {
                PrevPage = Pages[targetPageIndex];
                GotoPrevPage();
            }
            else if (OnPageUpdatedEvent != null)
            {
                OnPageUpdatedEvent.Invoke();
            }
            // For an equal index this is the only motion, easing back to the root position
            // captured above.
            StartCoroutine(SmoothMove(transform.position, rootPosition, Easing));
        }
        else GotoPage(0);
    }

    /// <summary>
    /// Every page other than the current one and its two neighbours is deactivated, so at most
    /// three are active; null neighbours match no page.
    /// </summary>
    protected void SetPagesActivity()
    {
        for (int i = 0; i <= Pages.Length - 1; i++)
        {
            if (Pages[i] == PrevPage || Pages[i] == CurrentPage || Pages[i] == NextPage)
            {
                Pages[i].gameObject.SetActive(true);
            }
            else Pages[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Coroutine for creating a smooth transition between  swipps.
    /// </summary>
    public IEnumerator SmoothMove(Vector3 startpos, Vector3 endpos, float seconds)
    {
        // t grows by frame time over seconds, so Easing 0.25 takes about a quarter second.
        // SmoothStep clamps t, so the last frame lands exactly on endpos.
        float t = 0f;
        while (t <= 1.0)
        {
            t += Time.deltaTime / seconds;
            transform.position = Vector3.Lerp(startpos, endpos, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
    }

}
