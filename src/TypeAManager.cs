/*
 * Runs a question where the player must tap every picture marked as an answer. Initial builds one
 * element per question entry and fills the log header. Start wires each element's click to OnClick
 * by list index and plays the question prompt. OnClick counts tries and gives feedback for right
 * and wrong taps. Once the found answers equal all answers, it writes the log and asks the
 * QuestionManager for the next question.
 */
using System.Collections.Generic;
using UnityEngine;

public class TypeAManager : MonoBehaviour
{
    public List<TypeAElement> elements = new List<TypeAElement>();
    public string QuestionID;

    public AudioClip QuestionSound;
    public AudioClip TrueAnswerSound;
    public AudioClip WrongAnswerSound;

    private LogSystem.QLog questionlog;

    private QuestionManager _questionManager;
    /// <summary>
    /// This must run before Start, because Start only wires up elements already in the list.
    /// </summary>
    public void Initial(QuestionTypeA question, QuestionManager questionManager)
    {
        questionlog.orginalqid = question.OriginalQID;
        questionlog.qid = question.QID;
        questionlog.date = LogSystem.GetCurrentDate();

        _questionManager = questionManager;
        QuestionSound = question.QuestionSound.clip;
        TrueAnswerSound = question.TrueAnswer.clip;
        WrongAnswerSound = question.WrongAnswer.clip;
        for (int i = 0; i < question.Elements.Count; i++)
        {
            var obj = Instantiate(Resources.Load("QuestionTypes/TypeA/TypeAElementObject") as GameObject);
            obj.transform.SetParent(this.transform);
            obj.transform.name = "typeAElement";

            elements.Add(obj.GetComponent<TypeAElement>());
            obj.GetComponent<TypeAElement>().Initial(question.Elements[i]);
        }
    }

    public void Start()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            // The index stored on the element is its position in this list, which OnClick uses to
            // find it again.
            elements[i].index = i;
            elements[i].managerOnClick = OnClick;
        }

        PlayQuestionSound();
    }

    public void OnClick(int i)
    {
        // Every click counts as a try, including repeat taps on an answer already found.
        questionlog.tries++;

        if (questionlog.tries == 1)
        {
            questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
        }

        if (elements[i].IsAnswer == true)
        {
            // A second tap on an answer already found gives no feedback and leaves corrects
            // unchanged.
            if (elements[i].IsUserClicked() == false)
            {
                questionlog.corrects++;
                elements[i].ShowOnClickImage();
                elements[i].PlayOnClickSound();
                elements[i].PlayAnimation();
                elements[i].SetUserClicked();

                // CheckFinalResult itself plays the true-answer character state, so a finishing
                // tap gets that and the win sound.
                if (CheckFinalResult() == true)
                {
                    PlayWinSound();
                    questionlog.finishedsuccessfully = 1;
                    // Time to answer is measured from the time of day stored in Initial.
                    questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);
                    LogSystem.SetAnswerLog(questionlog);

                    _questionManager.GetNextQuesion();
                }
                else
                    PlayGoodChoiceSound();
            }
        }
        else
        {
            questionlog.fails++;
            PlayBadChoiceSound();
            PlayWrongAnswerSound();
            elements[i].ResetImage();
            elements[i].PlayAnimation();
        }
    }

    private bool CheckFinalResult()
    {
        // In OnClick only answer elements are marked clicked, so equal counts mean every answer
        // has been found. With three answers, the third correct tap makes 3 equal 3.
        int answerCount = 0, userAnswerCount = 0;
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].IsAnswer)
                answerCount++;
            if (elements[i].IsUserClicked())
                userAnswerCount++;
        }

        if (userAnswerCount == answerCount)
        {
            PlayTrueAnswerSound();
            return true;
        }
        else
            return false;
    }

    private void PlayQuestionSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question, QuestionSound);
    }

    private void PlayTrueAnswerSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.TrueAnswer, TrueAnswerSound);
    }
    private void PlayWrongAnswerSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.WrongAnswer, WrongAnswerSound);
    }

    private void PlayGoodChoiceSound()
    {
        _questionManager.PlaySound(Resources.Load("General/GoodChoice") as AudioClip);
    }
    private void PlayBadChoiceSound()
    {
        _questionManager.PlaySound(Resources.Load("General/BadChoice") as AudioClip);
    }
    private void PlayWinSound()
    {
        _questionManager.PlaySound(Resources.Load("General/Win") as AudioClip);
    }
}
