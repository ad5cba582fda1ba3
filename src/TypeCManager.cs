/*
 * Runs a question where the answer pictures must be tapped in a set order. Initial builds the
 * elements and the log header. Start wires each click to OnClick by list index and plays the
 * prompt. OnClick accepts a tap only on the answer whose AnswerIndex is one above the last
 * accepted one. The question ends once the largest AnswerIndex has been reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class TypeCManager : MonoBehaviour
{
    public List<TypeCElement> elements = new List<TypeCElement>();
    public string QuestionID;

    public AudioClip QuestionSound;
    public AudioClip TrueAnswerSound;
    public AudioClip WrongAnswerSound;

    private LogSystem.QLog questionlog;
    /// <summary>
    /// This holds the AnswerIndex of the last accepted tap. -1 means none yet, so the first
    /// accepted answer must have AnswerIndex 0.
    /// </summary>
    private int AnsweredIndex = -1;


    private QuestionManager _questionManager;
    public void Initial(QuestionTypeC question, QuestionManager questionManager)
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
            var obj = Instantiate(Resources.Load("QuestionTypes/TypeC/TypeCElementObject") as GameObject);
            obj.transform.SetParent(this.transform);
            obj.transform.name = "typeCElement";

            elements.Add(obj.GetComponent<TypeCElement>());
            obj.GetComponent<TypeCElement>().Initial(question.Elements[i]);
        }
    }

    public void Start()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].index = i;
            elements[i].managerOnClick = OnClick;
        }

        PlayQuestionSound();
    }

    public void OnClick(int i)
    {
        // Every tap counts as a try, accepted or not.
        questionlog.tries++;

        if (questionlog.tries == 1)
        {
            questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
        }

        // Example with answers 0, 1 and 2: after 0 is accepted, AnsweredIndex is 0. Tapping 1
        // gives 1 - 0 = 1 and is accepted, while tapping 2 gives 2 and falls to the wrong branch.
        if (elements[i].IsAnswer == true && elements[i].IsUserClicked() == false && elements[i].AnswerIndex - AnsweredIndex == 1)
        {
            questionlog.corrects++;
            AnsweredIndex = elements[i].AnswerIndex;

            elements[i].ShowOnClickImage();
            elements[i].PlayOnClickSound();
            elements[i].PlayTrueClickAnimation();
            elements[i].SetUserClicked();

            // CheckFinalResult plays the true-answer state itself, so only the win sound is added
            // here when it returns true.
            if (CheckFinalResult() == true)
            {
                questionlog.finishedsuccessfully = 1;
                questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);
                LogSystem.SetAnswerLog(questionlog);

                PlayWinSound();
                _questionManager.GetNextQuesion();

            }
            else
                PlayGoodChoiceSound();
        }
        else
        {
            questionlog.fails++;
            PlayBadChoiceSound();
            PlayWrongAnswerSound();
            // On a wrong tap the element shows its original picture again and plays its
            // wrong-click animation.
            elements[i].ResetImage();
            elements[i].PlayWrongClickAnimation();
        }
    }

    private bool CheckFinalResult()
    {
        // This finds the largest AnswerIndex among the answers. The indexes must run from 0
        // without gaps, since each accepted tap raises AnsweredIndex by exactly one.
        int maxElementIndex = -1;
        for (int i = 0; i < elements.Count; i++)
            if (elements[i].IsAnswer == true)
                if (elements[i].AnswerIndex > maxElementIndex)
                    maxElementIndex = elements[i].AnswerIndex;

        if (AnsweredIndex == maxElementIndex)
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
