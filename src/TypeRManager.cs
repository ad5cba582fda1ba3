/*
 * Runs a tracing exercise: Initial builds path and point objects from question data, and Update
 * follows the held mouse button, raycasting the UI under the pointer each frame. A stroke must
 * stay on the active path's image and touch its points in PointIndex order. A hit in order marks
 * the point passed. A wrong point, or leaving the path, blocks input, and after half a second
 * Co_ResetLine clears the line and that path's points. When every point of the active path is
 * passed, ActivePath moves on to the next path, and after the last one the answer log is written
 * and QuestionManager is asked for the next question. Initial has to run before Start, which uses
 * the QuestionManager and paths that Initial sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TypeRManager : MonoBehaviour
{
    public string QuestionID;
    public List<TypeRPathElement> Pathes = new List<TypeRPathElement>();
    public AudioClip QuestionSound;
    public AudioClip TrueAnswerSound;

    public Sprite Picture;
    public AudioClip OnTruePointHitSound;
    public AudioClip OnWrongPointHitSound;
    public AudioClip OnPathFinishedSound;
    /// <summary>
    /// Line drawn under the pointer, kept in this object's local space by DrawLine and emptied by
    /// Co_ResetLine.
    /// </summary>
    private UILineRenderer line;

    private GraphicRaycaster _raycaster;
    private EventSystem _eventsys;
    public GameObject LineObject;
    public GameObject PathesObject;
    public GameObject SymbolObject;
    public GameObject PointsObject;
    public GameObject FinishedObject;

    /// <summary>
    /// Index into Pathes of the path being traced; reaching Pathes.Count means every path is done.
    /// </summary>
    private int currentPathIndex = 0;
    /// <summary>
    /// PointIndex the next point must have to count as a true hit; it rises by one per correct
    /// point and is set back to zero by Co_ResetLine.
    /// </summary>
    private int currentPointIndex = 0;

    private QuestionManager _questionManager;

    bool IsFinished = false;
    /// <summary>
    /// WrongPointHit keeps input off after a wrong point or leaving the path, and PathFinished
    /// stops Update entirely after a path completes; Co_ResetLine clears both after its delay.
    /// </summary>
    bool WrongPointHit = false;
    private bool PathFinished = false;
    bool outOfPath = false;
    bool IsDrawing = false;
    /// <summary>
    /// Set on a correct point or on release so that Update tests the active path that frame.
    /// </summary>
    bool CheckRequired = false;
    /// <summary>
    /// tries counts presses, fails counts wrong points and leaving the path, and the log is handed
    /// to LogSystem in QuestionCorrectlyFinished.
    /// </summary>
    LogSystem.QLog questionlog;

    private void Start()
    {
        PlayQuestionSound();
        // Shows path 0 and hides the rest after the 0.5 s delay of Co_ActivePath.
        ActivePath(0);
    }


    public void Initial(QuestionTypeR question, QuestionManager questionManager)
    {
        // LOG
        questionlog.orginalqid = question.OriginalQID;
        questionlog.qid = question.QID;
        // This start time is what GetTimeToAnswer later measures the answer time from.
        questionlog.date = LogSystem.GetCurrentDate();
        // LOG-END
        _raycaster = gameObject.GetComponentInParent<GraphicRaycaster>();
        _eventsys = gameObject.GetComponentInParent<EventSystem>();
        line = LineObject.GetComponent<UILineRenderer>();
        _questionManager = questionManager;

        QuestionSound = question.QuestionSound.clip;
        TrueAnswerSound = question.TrueAnswer.clip;
        Picture = question.Picture.sprite;
        OnTruePointHitSound = question.OnTruePointHitSound.clip;
        OnWrongPointHitSound = question.OnWrongPointHitSound.clip;
        OnPathFinishedSound = question.OnPathFinishedSound.clip;

        // View
        SymbolObject.GetComponent<Image>().sprite = Picture;
        SymbolObject.GetComponent<Image>().SetNativeSize();
        SymbolObject.GetComponent<RectTransform>().localPosition = question.PicturePosition;

        // Generate Pathes
        for (int i = 0; i < question.Pathes.Count; i++)
        {
            // Each path is a fresh prefab instance; its fields are set before path.Initial because
            // Initial reads them to place and draw it.
            GameObject pathObject = Instantiate(Resources.Load<GameObject>("QuestionTypes/TypeR/TypeRPathElement"));
            TypeRPathElement path = pathObject.GetComponent<TypeRPathElement>();
            path.PathIndex = question.Pathes[i].PathIndex;
            path.PathPosition = question.Pathes[i].PathPosition;
            path.TruePathPicture = question.Pathes[i].TruePathPicture.sprite;
            path.FinishedPosition = question.Pathes[i].FinishedPosition;
            path.OnFinishedPicture = question.Pathes[i].OnFinishedPicture.sprite;
            path.Initial(PathesObject, PointsObject, FinishedObject);
            path.Points = new List<TypeRPointElement>();
            for (int k = 0; k < question.Pathes[i].Points.Count; k++)
            {
                TypeRPointElement pointObject = Instantiate(Resources.Load<TypeRPointElement>("QuestionTypes/TypeR/TypeRPointElement"));
                pointObject.PathIndex = question.Pathes[i].Points[k].PathIndex;
                pointObject.PointIndex = question.Pathes[i].Points[k].PointIndex;
                pointObject.Position = question.Pathes[i].Points[k].Position;
                pointObject.Picture = question.Pathes[i].Points[k].Picture.sprite;
                pointObject.Initial(question.Pathes[i].PathIndex, question.Pathes[i].Points[k].PointIndex, PointsObject);
                // Points are parented under PointsObject and inactive objects get no raycast hits,
                // so only the first path's points can be touched until ActivePath shows the
                // others.
                if (i >= 1)
                    pointObject.gameObject.SetActive(false);
                path.Points.Add(pointObject);
            }

            Pathes.Add(path);
        }
    }

    private void Update()
    {
        // PathFinished holds input off from a path's completion until Co_ResetLine runs;
        // IsFinished stops it for good.
        if (PathFinished || IsFinished)
        {
            return;
        }

        if (Input.GetMouseButton(0) && !WrongPointHit && !IsFinished)
        {
            // LOG: tries rise once per stroke, on the press.
            if (Input.GetMouseButtonDown(0))
            {
                questionlog.tries++;
                if (questionlog.tries == 1)
                {	// first interaction
                    questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
                }
            }
            // LOG-END

            var pointerData = new PointerEventData(_eventsys);
            pointerData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            // Results hold every raycast-target graphic under the pointer; path and point images
            // use alpha threshold 1, so only their fully opaque pixels count.
            _raycaster.Raycast(pointerData, results);


            // Assumed off the path until some result is a path image; while drawing, DrawLine
            // treats a frame still marked here as leaving the path.
            outOfPath = true;

            foreach (var res in results)
            {
                if (res.gameObject.GetComponent<TypeRPathElement>() != null)
                {
                    outOfPath = false;
                    // Drawing begins only once the pointer has been over a path, so a press
                    // elsewhere draws nothing and counts no fail.
                    IsDrawing = true;
                }

                if (res.gameObject.GetComponent<TypeRPointElement>() != null)
                {
                    // Only the expected index counts. Example: with currentPointIndex 1, touching
                    // point 1 passes it and moves on to 2, while touching point 2 first is a wrong
                    // hit.
                    if (currentPointIndex == res.gameObject.GetComponent<TypeRPointElement>().PointIndex)
                    {
                        res.gameObject.GetComponent<TypeRPointElement>().SetState(TypeRPointElement.PointState.trueHit);
                        // A correct point may complete the path, so the path is checked this same
                        // frame, even in the middle of a stroke.
                        CheckRequired = true;
                        currentPointIndex++;
                        PlayTrueHitSound();
                    }
                    else
                    {
                        // LOG
                        questionlog.fails++;
                        // LOG-END
                        res.gameObject.GetComponent<TypeRPointElement>().SetState(TypeRPointElement.PointState.wrongHit);
                        WrongPointHit = true;
                        PlayWrongHitSound();
                        // The wrong point and the line stay shown for the 0.5 s delay of
                        // Co_ResetLine, and WrongPointHit keeps input off until then.
                        ResetLine();
                    }
                }
            }

            if (IsDrawing)
            {
                DrawLine(Input.mousePosition);
            }
        }

        // On release the line and the path's progress are reset after the delay, so a path must be
        // finished in one stroke.
        if (Input.GetMouseButtonUp(0))
        {
            IsDrawing = false;
            CheckRequired = true;
            ResetLine();
        }


        if (CheckRequired)
        {
            // On success the index moves on at once, while ActivePath shows the change only after
            // 0.5 s.
            if (currentPathIndex < Pathes.Count)
            {
                if (Pathes[currentPathIndex].Check())
                {
                    CheckRequired = false;
                    currentPathIndex++;
                    // Stops Update until Co_ResetLine clears it, so input is ignored during the
                    // 0.5 s change of path.
                    PathFinished = true;
                    ActivePath(currentPathIndex);
                    ResetLine();
                    PlayPathFinishedSound();
                    if (currentPathIndex >= Pathes.Count)
                    {
                        IsFinished = true;
                    }
                }
            }

            // After QuestionCorrectlyFinished sets IsFinished, Update returns at its start on
            // later frames, so this call happens once.
            if (currentPathIndex >= Pathes.Count)
            {
                QuestionCorrectlyFinished();
            }
            // Once no stroke is going on, the path states are set again for the current index, so
            // after a failed or released stroke the same path is active once the delay ends.
            if (!IsDrawing)
            {
                CheckRequired = false;
                ActivePath(currentPathIndex);
            }
        }
    }

    /// <summary>
    /// Closes the log as a success with the time since Initial, plays both win sounds and asks
    /// QuestionManager for the next question.
    /// </summary>
    private void QuestionCorrectlyFinished()
    {
        // LOG
        questionlog.finishedsuccessfully = 1;
        questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);
        LogSystem.SetAnswerLog(questionlog);
        // LOG-END

        IsFinished = true;
        PlayWinSound();
        PlayTrueAnswerSound();

        _questionManager.GetNextQuesion();
    }

    /// <summary>
    /// Ends the current stroke now and sets the path states after 0.5 s; an index equal to
    /// Pathes.Count marks every path passed.
    /// </summary>
    public void ActivePath(int index)
    {
        outOfPath = false;

        IsDrawing = false;
        StartCoroutine(Co_ActivePath(.5f, index));
    }

    IEnumerator<WaitForSeconds> Co_ActivePath(float time, int index)
    {
        yield return new WaitForSeconds(time);
        // Paths before index show their finished picture, the path at index is shown with its
        // points, and later paths are hidden. Example with 3 paths and index 1: path 0 passed,
        // path 1 active, path 2 deactive.
        for (int i = 0; i < Pathes.Count; i++)
        {
            if (i < index)
            {
                Pathes[i].SetState(TypeRPathElement.PathState.passed);
            }
            else if (i == index)
            {
                Pathes[i].SetState(TypeRPathElement.PathState.active);

            }
            else
            {
                Pathes[i].SetState(TypeRPathElement.PathState.deactive);
            }
        }
    }

    /// <summary>
    /// Adds the pointer to the line; leaving the path while drawing counts as a fail and blocks
    /// input just as a wrong point does.
    /// </summary>
    public void DrawLine(Vector2 mousePosition)
    {
        if (outOfPath)
        {
            // LOG
            questionlog.fails++;
            // LOG-END
            outOfPath = false;
            IsDrawing = false;
            WrongPointHit = true;
            PlayWrongHitSound();
            ResetLine();
        }
        Vector2 pos;
        // Viewport coordinates run from 0 to 1; scaling by the canvas size and subtracting half
        // gives canvas-centred coordinates. Example: viewport (0.75, 0.5) on a 1920 by 1080 canvas
        // gives (480, 0).
        Vector2 viewportPosition = Camera.main.ScreenToViewportPoint (Input.mousePosition);
        pos = new Vector2(viewportPosition.x * GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x - GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x * 0.5f,
                viewportPosition.y * GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y - GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y * 0.5f);

        // Makes the point relative to this object's local position.
        pos -= (Vector2)GetComponent<RectTransform>().localPosition;
        if (line.Points.Count > 0)
        {
            // A point is added only after the pointer moves more than 5 units from the last one,
            // so a resting pointer adds nothing.
            if (Vector2.Distance(line.Points[line.Points.Count - 1], pos) > 5)
            {
                line.AddPoint(pos);
            }
        }
        else
        {
            line.AddPoint(pos);
        }
    }
    /// <summary>
    /// Each call starts its own coroutine, so overlapping resets each clear state when their own
    /// delay ends.
    /// </summary>
    public void ResetLine()
    {
        StartCoroutine(Co_ResetLine(.5f));
    }
    IEnumerator<WaitForSeconds> Co_ResetLine(float time)
    {
        // The point index is zeroed at once, while the visual reset and input unblock wait 0.5 s
        // so the feedback stays visible; it is zeroed again then, so a stroke begun meanwhile
        // starts over along with what is shown.
        currentPointIndex = 0;
        yield return new WaitForSeconds(time);
        currentPointIndex = 0;

        // Guarded because the index equals Pathes.Count after the last path. If the path was just
        // completed, the index already names the next path, and that path is the one reset here.
        if (currentPathIndex < Pathes.Count)
        {
            Pathes[currentPathIndex].SetState(TypeRPathElement.PathState.reset);
        }

        WrongPointHit = false;
        PathFinished = false;

        // SetAllDirty makes the line redraw, since its point list was cleared directly.
        line.Points.Clear();
        line.SetAllDirty();
    }

    private void PlayQuestionSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question, QuestionSound, null);
    }

    private void PlayTrueHitSound()
    {
        _questionManager.PlaySound(OnTruePointHitSound);
    }
    

    /// <summary>
    /// The clip is loaded from Resources on each call.
    /// </summary>
    private void PlayWrongHitSound()
    {
        _questionManager.PlaySound((AudioClip)Resources.Load("General/BadChoice"));
    }
    private void PlayTrueAnswerSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.WinPosition,TrueAnswerSound, null);
    }
    
    private void PlayWinSound()
    {
        _questionManager.PlaySound((AudioClip)Resources.Load("General/Win"));
    }



    private void PlayPathFinishedSound()
    {
        _questionManager.PlaySound(OnPathFinishedSound);
    }
}
