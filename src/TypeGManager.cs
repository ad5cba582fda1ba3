/*
 * Runs a tracing puzzle in which the player drags along a series of paths, touching each path's
 * points in PointIndex order. Initial builds the paths, their points and two cursor images from
 * the question, and Start plays the question sound and activates path 0. Update reads the mouse
 * each frame, raycasts the UI under it, marks points as true or wrong hits, and draws the stroke.
 * On release, or once a path is complete, it advances currentPathIndex. A wrong point or leaving
 * the path sets WrongPointHit, which blocks input until the delayed line reset clears it;
 * finishing the last path logs the answer and moves on after one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TypeGManager : MonoBehaviour
{
    public string QuestionID;
    public List<TypeGPathElement> Pathes = new List<TypeGPathElement>();
    public AudioClip QuestionSound;
    public AudioClip TrueAnswerSound;
    public Sprite Picture;
    public AudioClip OnTruePointHitSound;
    public AudioClip OnWrongPointHitSound;
    public AudioClip OnPathFinishedSound;

    UILineRenderer line;
    GraphicRaycaster _raycaster;
    EventSystem _eventsys;
    GameObject StartTouchImage;
    GameObject TouchPointImage;

    public GameObject LineObject;
    public GameObject PathesObject;
    public GameObject SymbolObject;
    public GameObject PointsObject;
    public GameObject FinishedObject;

    /// <summary>
    /// currentPathIndex is the path now being traced and equals Pathes.Count once all are done;
    /// currentPointIndex is the PointIndex the next hit must have, starting at 0 for every stroke.
    /// </summary>
    int currentPathIndex;
    int currentPointIndex;

    QuestionManager _questionManager;
    /// <summary>
    /// IsFinished and PathFinished make Update return at once; PathFinished is cleared by
    /// Co_ResetLine, so input pauses for that delay after each completed path, and WrongPointHit
    /// blocks new strokes until the same reset.
    /// </summary>
    bool IsFinished;
    bool WrongPointHit;
    bool PathFinished;
    /// <summary>
    /// outOfPath is recomputed on every held frame, while IsDrawing becomes true once the pointer
    /// touches the active path and stays true until release or ActivePath.
    /// </summary>
    bool outOfPath;
    bool IsDrawing;
    /// <summary>
    /// CheckRequired asks Update to test path completion; it stays set while drawing so the test
    /// repeats each frame.
    /// </summary>
    bool CheckRequired;
    LogSystem.QLog questionlog = new LogSystem.QLog();
    /// <summary>
    /// Start relies on Initial having run, since it uses _questionManager and the built Pathes.
    /// </summary>
    void Start()
    {
        PlayQuestionSound();
        ActivePath(0);
    }
    public void Initial(QuestionTypeG question, QuestionManager questionManager)
    {
        // Two cursor images are parented to the root transform: TouchPointImage follows the
        // pointer while drawing, and StartTouchImage marks where the press began.
        TouchPointImage = Instantiate(Resources.Load<GameObject>("QuestionTypes/TypeG/TypeGCursor"));
        TouchPointImage.transform.SetParent(this.transform.root);
        TouchPointImage.transform.localScale = Vector2.one;
        TouchPointImage.SetActive(false);

        StartTouchImage = Instantiate(Resources.Load<GameObject>("QuestionTypes/TypeG/TypeGCursor"));
        StartTouchImage.transform.SetParent(this.transform.root);
        StartTouchImage.transform.localScale = Vector2.one;
        StartTouchImage.SetActive(false);

        questionlog.orginalqid = question.OriginalQID;
        questionlog.qid = question.QID;
        questionlog.date = LogSystem.GetCurrentDate();
        // The raycaster and event system are looked up on ancestors; Update cannot raycast without
        // them.
        this._raycaster = this.gameObject.GetComponentInParent<GraphicRaycaster>();
        this._eventsys = this.gameObject.GetComponentInParent<EventSystem>();
        this.line = LineObject.GetComponent<UILineRenderer>();
        this._questionManager = questionManager;
        this.QuestionSound = question.QuestionSound.clip;
        this.TrueAnswerSound = question.TrueAnswer.clip;
        this.Picture = question.Picture.sprite;
        this.OnTruePointHitSound = question.OnTruePointHitSound.clip;
        this.OnWrongPointHitSound = question.OnWrongPointHitSound.clip;
        this.OnPathFinishedSound = question.OnPathFinishedSound.clip;

        SymbolObject.GetComponent<Image>().sprite = Picture;
        SymbolObject.GetComponent<Image>().SetNativeSize();
        SymbolObject.GetComponent<RectTransform>().localPosition = question.PicturePosition;
        // Paths are stored in question order, and that list order, not pathObj.PathIndex, decides
        // which path is active.
        for (int i = 0; i < question.Pathes.Count; i++)
        {
            var pathObj = Instantiate(Resources.Load<GameObject>("QuestionTypes/TypeG/TypeGPathElement")).GetComponent<TypeGPathElement>();
            pathObj.PathIndex = question.Pathes[i].PathIndex;
            pathObj.PathPosition = question.Pathes[i].PathPosition;
            pathObj.TruePathPicture = question.Pathes[i].TruePathPicture.sprite;
            pathObj.FinishedPosition = question.Pathes[i].FinishedPosition;
            pathObj.OnFinishedPicture = question.Pathes[i].OnFinishedPicture.sprite;
            pathObj.Initial(this.PathesObject, this.PointsObject, this.FinishedObject);
            // Points are assigned after pathObj.Initial, so the path's list is filled only here.
            pathObj.Points = new List<TypeGPointElement>();
            for (int j = 0; j < question.Pathes[i].Points.Count; j++)
            {
                var pointObj = Instantiate(Resources.Load<TypeGPointElement>("QuestionTypes/TypeG/TypeGPointElement"));
                pointObj.PathIndex = question.Pathes[i].Points[j].PathIndex;
                pointObj.PointIndex = question.Pathes[i].Points[j].PointIndex;
                pointObj.Position = question.Pathes[i].Points[j].Position;
                pointObj.Picture = question.Pathes[i].Points[j].Picture.sprite;
                pointObj.Initial(question.Pathes[i].PathIndex, question.Pathes[i].Points[j].PointIndex, PointsObject);
                // Points of every path after the first start hidden, so only path 0's points show
                // before Co_ActivePath runs.
                if (i >= 1)
                {
                    pointObj.gameObject.SetActive(false);
                }
                pathObj.Points.Add(pointObj);
            }
            Pathes.Add(pathObj);
        }

    }
    private void Update()
    {
        if (PathFinished || IsFinished)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0) && !WrongPointHit && !IsFinished)
        {
            StartTouchImage.SetActive(true);
            this.StartTouchImage.GetComponent<RectTransform>().position = Input.mousePosition;
            // Tries rise once per stroke, on the press.
            questionlog.tries++;
            if (questionlog.tries == 1)
            {
                questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
            }
        }
        if (Input.GetMouseButton(0) && !WrongPointHit && !IsFinished)
        {
            var pointerEventData = new PointerEventData(_eventsys);
            pointerEventData.position = Input.mousePosition;
            List<RaycastResult> list = new List<RaycastResult>();
            _raycaster.Raycast(pointerEventData, list);
            // outOfPath starts true each frame and is cleared only if some raycast result is a
            // path element, so the pointer must be over an opaque pixel of the active path image.
            outOfPath = true;
            foreach (RaycastResult element in list)
            {
                if (element.gameObject.GetComponent<TypeGPathElement>() != null)
                {
                    outOfPath = false;
                    IsDrawing = true;
                }
                // A point counts as a true hit only when its PointIndex equals currentPointIndex.
                // Example: after points 0 and 1, currentPointIndex is 2. Touching point 3 then
                // counts a fail, turns it red and starts a reset, while touching point 2 turns it
                // green and moves on to 3. Both outcomes turn off the point's raycastTarget, so
                // staying over it does not count it again.
                if (element.gameObject.GetComponent<TypeGPointElement>() != null)
                {
                    if (currentPointIndex == element.gameObject.GetComponent<TypeGPointElement>().PointIndex)
                    {
                        element.gameObject.GetComponent<TypeGPointElement>().SetState(TypeGPointElement.PointState.trueHit);
                        CheckRequired = true;
                        currentPointIndex++;
                        PlayTrueHitSound();
                    }
                    else
                    {
                        questionlog.fails++;
                        element.gameObject.GetComponent<TypeGPointElement>().SetState(TypeGPointElement.PointState.wrongHit);
                        WrongPointHit = true;
                        PlayWrongHitSound();
                        ResetLine();
                    }
                }
            }

            // Drawing starts only after the pointer has touched a path; before that, a press
            // neither draws nor counts as leaving the path.
            if (IsDrawing)
            {
                DrawLine(Input.mousePosition);
                TouchPointImage.SetActive(true);
                this.TouchPointImage.GetComponent<RectTransform>().position = Input.mousePosition;
            }
        }
        // Release ends the stroke, forces a completion check and schedules the line reset that
        // clears the current path's points; the check below runs in this same frame, before that
        // delay ends.
        if (Input.GetMouseButtonUp(0))
        {
            IsDrawing = false;
            CheckRequired = true;
            ResetLine();
        }
        if (CheckRequired)
        {
            // A path is complete when all its points have IsPassed; PathFinished then halts Update
            // until Co_ResetLine clears it, and ActivePath shows the next path after its delay.
            if (currentPathIndex < Pathes.Count && Pathes[currentPathIndex].Check())
            {
                currentPathIndex++;
                PathFinished = true;
                ActivePath(currentPathIndex);
                ResetLine();
                PlayPathFinishedSound();
                if (currentPathIndex >= Pathes.Count)
                {
                    IsFinished = true;
                }
            }
            // When the last path is done this runs once, since IsFinished, set just above and in
            // QuestionCorrectlyFinished, makes every later Update return early.
            if (currentPathIndex >= Pathes.Count)
            {
                QuestionCorrectlyFinished();
            }
            // While the stroke continues, CheckRequired stays set; after release it is cleared and
            // the current path is activated again, which restores its points to white and hittable
            // after the delay.
            if (!IsDrawing)
            {
                CheckRequired = false;
                ActivePath(currentPathIndex);
            }
        }
    }
    void QuestionCorrectlyFinished()
    {
        questionlog.finishedsuccessfully = 1;
        questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);
        LogSystem.SetAnswerLog(questionlog);
        IsFinished = true;
        StartCoroutine(Co_SolvedTheQuestion());
    }
    /// <summary>
    /// The one-second wait keeps the last path's finished state on screen before the win sound, the
    /// character's win animation and the switch to the next question.
    /// </summary>
    IEnumerator Co_SolvedTheQuestion()
    {
        yield return new WaitForSeconds(1);
        PlayWinSound();
        PlayTrueAnswerSound();
        _questionManager.GetNextQuesion();
    }
    /// <summary>
    /// The input flags are cleared at once, but the path states change only after 0.5 seconds.
    /// </summary>
    public void ActivePath(int index)
    {
        outOfPath = false;
        IsDrawing = false;
        StartCoroutine(Co_ActivePath(0.5f, index));
    }
    IEnumerator Co_ActivePath(float time, int index)
    {
        yield return new WaitForSeconds(time);
        // Paths before index are shown as passed, the one at index as active and later ones
        // hidden; with index equal to Pathes.Count, all are passed.
        for (int i = 0; i < Pathes.Count; i++)
        {
            if (i < index)
            {
                Pathes[i].SetState(TypeGPathElement.PathState.passed);
            }
            else if (i == index)
            {
                Pathes[i].SetState(TypeGPathElement.PathState.active);
            }
            else
            {
                Pathes[i].SetState(TypeGPathElement.PathState.deactive);
            }
        }
    }
    public void DrawLine(Vector2 mousePosition)
    {
        // Reaching here with outOfPath set means the pointer left the path mid-stroke, so it
        // counts a fail, blocks input through WrongPointHit and schedules a reset.
        if (outOfPath)
        {
            questionlog.fails++;
            outOfPath = false;
            IsDrawing = false;
            WrongPointHit = true;
            PlayWrongHitSound();
            ResetLine();
        }
        // The pointer is converted to canvas-centred coordinates: the viewport point (0 to 1)
        // times the size of the object named "Canvas", minus half that size. Example: a 1920×1080
        // canvas and viewport (0.75, 0.5) give (480, 0), and this object's local position is then
        // subtracted to place the point in its space.
        var viewportPosition = Camera.main.ScreenToViewportPoint(Input.mousePosition);
        Vector2 proportionalPosition = new Vector2(viewportPosition.x * GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x - GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x * 0.5f, viewportPosition.y * GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y - GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y * 0.5f);
        proportionalPosition -= (Vector2)this.GetComponent<RectTransform>().localPosition;
        // A point is added only if it is more than 3 units from the last one, which keeps the line
        // from filling with near-duplicates; the first point is always added.
        if (line.Points.Count > 0)
        {
            if (Vector2.Distance(line.Points[line.Points.Count - 1], proportionalPosition) > 3)
            {
                line.AddPoint(proportionalPosition);
            }
        }
        else
        {
            line.AddPoint(proportionalPosition);
        }
    }
    /// <summary>
    /// Each call starts its own coroutine, so overlapping calls each clear the state when their own
    /// 0.5 seconds end.
    /// </summary>
    public void ResetLine()
    {
        StartCoroutine(Co_ResetLine(0.5f));
    }
    /// <summary>
    /// currentPointIndex is cleared at once, and again with the visuals and the input flags after
    /// the delay, so a stroke begun meanwhile starts over along with what is shown.
    /// </summary>
    IEnumerator Co_ResetLine(float time)
    {
        currentPointIndex = 0;
        yield return new WaitForSeconds(time);
        currentPointIndex = 0;
        // The guard skips the path reset once every path is done, since currentPathIndex then
        // equals Pathes.Count.
        if (currentPathIndex < Pathes.Count)
        {
            Pathes[currentPathIndex].SetState(TypeGPathElement.PathState.reset);
        }
        WrongPointHit = false;
        PathFinished = false;
        // Points is cleared directly on the list, so SetAllDirty is needed to make the renderer
        // rebuild its mesh.
        line.Points.Clear();
        this.line.SetAllDirty();
        TouchPointImage.gameObject.SetActive(false);
        StartTouchImage.gameObject.SetActive(false);
    }
    void PlayQuestionSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question, this.QuestionSound);
    }
    void PlayTrueHitSound()
    {
        _questionManager.PlaySound(this.OnTruePointHitSound);
    }
    void PlayWrongHitSound()
    {
        _questionManager.PlaySound((AudioClip)Resources.Load("General/BadChoice"));
    }
    void PlayTrueAnswerSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.WinPosition, this.TrueAnswerSound);
    }
    private void PlayWinSound()
    {
        _questionManager.PlaySound((AudioClip)Resources.Load("General/Win"));
    }
    void PlayPathFinishedSound()
    {
        _questionManager.PlaySound(this.OnPathFinishedSound);
    }
}
