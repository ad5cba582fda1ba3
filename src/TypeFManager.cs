/*
 * Runs a puzzle in which clicked elements cycle through four states until each clickable one
 * matches its true state. Initial copies the question's log ids and sound clips and builds one
 * element object per question element. Start then numbers the elements and routes their clicks
 * back to OnClick. Each click advances one element's state. When that element reaches its true
 * state, the whole board is checked, and a full match logs the answer, plays the sounds and asks
 * the QuestionManager for the next question. Initial must run before Start, since Start reads the
 * element list and the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TypeFManager : MonoBehaviour
{
    public string QuestionID;
    public AudioClip QuestionSound;
    public AudioClip TrueAnswerSound;
    public AudioClip WrongAnswerSound;
    public List<TypeFElement> elements = new List<TypeFElement>();
    LogSystem.QLog questionlog = new LogSystem.QLog();
    QuestionManager _questionManager;
    public void Initial(QuestionTypeF question, QuestionManager questionManager)
    {
        questionlog.orginalqid = question.OriginalQID;
        questionlog.qid = question.QID;
        questionlog.date = LogSystem.GetCurrentDate();
        this._questionManager = questionManager;
        this.QuestionSound = question.QuestionSound.clip;
        this.TrueAnswerSound = question.TrueAnswer.clip;
        this.WrongAnswerSound = question.WrongAnswer.clip;

        for (int i = 0; i < question.Elements.Count; i++)
        {
            // Each element is loaded from the prefab path, parented under this object and added to
            // elements in question order, so list index i matches question.Elements[i].
            var typeFElementObject = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeF/TypeFElementObject"));
            typeFElementObject.transform.SetParent(this.transform);
            typeFElementObject.transform.name = "typeFElement";
            elements.Add(typeFElementObject.GetComponent<TypeFElement>());
            typeFElementObject.GetComponent<TypeFElement>().Initial(question.Elements[i]);
        }
    }
    public void Start()
    {
        // Each element gets its list index and this OnClick, so a click on an element reports the
        // index that OnClick uses to find it in elements.
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].index = i;
            elements[i].managerOnClick = this.OnClick;
        }
        PlayQuestionSound();
    }
    public void OnClick(int i)
    {
        // Every click counts as a try; the first one also records the time of first interaction.
        questionlog.tries++;
        if (questionlog.tries == 1)
        {
            questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
        }
        elements[i].RotateElement();
        // States wrap 0, 1, 2, 3, 0: a click on an element in state 3 gives 4, which is set back
        // to 0.
        elements[i].CurrentState++;
        if (elements[i].CurrentState > 3) elements[i].CurrentState = 0;
        // The && short-circuits, so the full board is checked only when the clicked element has
        // just reached its own true state; CheckFinalResult also plays the true-answer sound when
        // it returns true.
        if (elements[i].CurrentState == elements[i].TrueState && CheckFinalResult())
        {
            questionlog.finishedsuccessfully = 1;
            questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);
            LogSystem.SetAnswerLog(questionlog);
            PlayWinSound();
            _questionManager.GetNextQuesion();
        }
    }
    bool CheckFinalResult()
    {
        // Elements whose IsButton is false are skipped, so only clickable elements decide the
        // result; with no button elements this returns true.
        foreach (var item in elements)
        {
            if (item.IsButton && item.CurrentState != item.TrueState)
            {
                return false;
            }
        }
        PlayTrueAnswerSound();
        return true;
    }
    void PlayTrueAnswerSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.TrueAnswer, this.TrueAnswerSound);
    }
    void PlayQuestionSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question, this.QuestionSound);
    }
    private void PlayWinSound()
    {
        _questionManager.PlaySound((AudioClip)Resources.Load("General/Win"));
    }
}
