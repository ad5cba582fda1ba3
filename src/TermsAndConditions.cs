/*
 * Steps a terms scroll view toward its end and swaps the Next button for the Accept button once
 * the scrollbar value drops to minValue or below. The code treats 1 as the start and 0 as the end:
 * OnEnable resets to 1, and every move eases the value through SmoothMove.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TermsAndConditions : MonoBehaviour
{
    [Header("UI elements")]
    public Scrollbar scrollBar;
    public Button AcceptButton;
    public Button NextButton;
    [Space(1)]
    [Header("values")]
    public float minValue = .1f; // below this value scroll bar will stop navigation
    public float easing = .5f;

    [Tooltip("Distance between current scroll value and target scroll value.(between 0 and 1, offer : stepDistance <= 0.5)")]
    public float stepDistance = .2f;

    private void Start()
    {
        AcceptButton.gameObject.SetActive(false);
        NextButton.gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        scrollBar.value = 1f;
    }


    private void Update()
    {
        // Checked every frame. Once shown, Accept stays shown until Restart, even if the value
        // goes back up.
        if (scrollBar.value <= minValue)
        {
            AcceptButton.gameObject.SetActive(true);
            NextButton.gameObject.SetActive(false);
        }

    }
    public void nextStep()
    {
        if (scrollBar.value >= stepDistance)
        {
            // Steps down by stepDistance: with the default 0.2, a value of 0.5 becomes 0.3, and a
            // value below one step goes straight to 0.
            StartCoroutine(SmoothMove(scrollBar.value, scrollBar.value - stepDistance));
            return;
        }
        if (scrollBar.value >= 0)
        {
            StartCoroutine(SmoothMove(scrollBar.value, 0f));
        }
    }

    public void moveToEnd()
    {
        if (scrollBar.value > 0)
        {
            StartCoroutine(SmoothMove(scrollBar.value, 0f));
        }
    }

    public void MoveToStart()
    {
        if (scrollBar.value < 1)
        {
            StartCoroutine(SmoothMove(scrollBar.value, 1f));
        }
    }

    public void Restart()
    {
        if (scrollBar.value < 1)
        {
            scrollBar.value = 1;
        }

        // Reruns Start to hide Accept and show Next again; the scroll reset above happens at once,
        // not eased.
        Start();
    }

    public IEnumerator SmoothMove(float startPos, float endPos)
    {
        float t = 0f;
        while (t <= 1.0)
        {
            // easing is the move's duration in seconds. SmoothStep clamps t, so the last frame
            // sets the exact target.
            t += Time.deltaTime / easing;
            scrollBar.value = Mathf.Lerp(startPos, endPos, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
    }
}
