/*
 * PageSwiperAuto pager that also pages forward on its own every five seconds and animates one
 * pointer object per page. A drag or arrow press stops auto paging and restores the inspector
 * easing. It also starts a seven-second delay, after which auto paging resumes unless another
 * input has come in since.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ParentScenePanelManager : PageSwiperAuto
{
    public GameObject[] Pointers;
    
    /// <summary>
    /// Inspector easing, restored on user input; auto steps use 1 instead, so each automatic move
    /// takes about one second.
    /// </summary>
    private float OriginalEasing;
    // Counts user inputs, so only the delay of the latest one turns auto swiping back on.
    private int inputs;


    public bool AutoSwipe = true;
    public void SetAutoSwipe(bool b)
    {
        AutoSwipe = b;
    }

    /// <summary>
    /// Hides the base Awake and calls it first, so Pages and the arrow hooks exist before the
    /// listeners and the initial OnPageUpdated. The parameterless OnDrag and OnEndDrag below are
    /// the overloads bound here.
    /// </summary>
    void Awake()
    {
        base.Awake();
        OnPageUpdatedEvent.AddListener(OnPageUpdated);
        OnDragEvent.AddListener(OnDrag);
        OnEndDragEvent.AddListener(OnEndDrag);

        OnPageUpdated();

    }

    private void Start()
    {
        base.Start();
        OriginalEasing = Easing;
        Easing = 1;
        StartCoroutine(AutoPageSwiper());
    }

    public override void OnPageUpdated()
    {
        base.OnPageUpdated();


        int index = pIndex;
        // Pointers without a matching page are left alone. With 3 pointers on page 1, pointer 1
        // gets Start and pointers 0 and 2 get End; on page 5 none is touched.
        if(index < Pointers.Length)
        Pointers[index].GetComponent<Animator>().SetTrigger("Start");
        for (int i = 0; i< Pointers.Length; i++)
        {
            if (index < Pointers.Length && i != index)
              Pointers[i].GetComponent<Animator>().SetTrigger("End");
        }
    }

    protected override void OnNextArrowClick() 
    {
        AutoPageSwipeDelay();
    }
    protected override void OnPrevArrowClick() 
    {
        AutoPageSwipeDelay();
    }
    private void AutoPageSwipeDelay() 
    {
        Easing = OriginalEasing;
        AutoSwipe = false;
        StartCoroutine(Delay());
    }

    private void OnDrag()
    {
        // Raised on every drag frame, so any delay already pending from an earlier input is
        // outdated.
        inputs++;
        AutoSwipe = false;
        Easing = OriginalEasing;
    }
    private void OnEndDrag()
    {
        // Each drag or arrow press starts its own delay; a later input outdates the earlier ones.
        StartCoroutine(Delay());
    }
    public IEnumerator AutoPageSwiper()
    {
        while (true)
        {
            // Ticks every five seconds regardless of input; a tick only pages while AutoSwipe is
            // on.
            yield return new WaitForSeconds(5f);
            if (AutoSwipe == true)
            {
                Easing = 1f;
                GotoNextPage();
            }
        }
    }
    public IEnumerator Delay()
    {
        // For example, two arrow presses 3 s apart turn AutoSwipe back on 7 s after the second;
        // the first delay's number is stale by then.
        int input = ++inputs;
        yield return new WaitForSeconds(7f);
        if (input == inputs)
            AutoSwipe = true;
    }
}
