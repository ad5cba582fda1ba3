/*
 * Runs a question where the player taps every picture marked IsAnswer. Initial fills the log and
 * creates the elements; Start numbers them and routes clicks to OnClick. The first tap on an
 * answer picture plays its reaction and marks it, while a tap on any other picture logs a failure.
 * Once every answer picture has been tapped, the answer is logged and the next question is
 * requested.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityPersianSupport;

public class TypeQManager : MonoBehaviour {

	public string QuestionID;
	public List<TypeQElement> elements = new List<TypeQElement>();
	public AudioClip QuestionSound;

   LogSystem.QLog questionlog;
   QuestionManager _questionManager;

    public void Initial(QuestionTypeQ question , QuestionManager questionManager)
	{
        questionlog.orginalqid = question.OriginalQID;
        questionlog.qid = question.QID;
        questionlog.date = LogSystem.GetCurrentDate();

        _questionManager = questionManager;
        QuestionSound = question.QuestionSound.clip;

		for(int i = 0 ; i < question.Elements.Count ; i++)
		{
            GameObject typeQElement = Instantiate(Resources.Load("QuestionTypes/TypeQ/TypeQElementObject")) as GameObject;
            typeQElement.transform.SetParent(this.transform);
            typeQElement.transform.name = "typeQElement";
            elements.Add(typeQElement.GetComponent<TypeQElement>());
            typeQElement.GetComponent<TypeQElement>().Initial(question.Elements[i]);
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
        questionlog.tries += 1;
		
		if(questionlog.tries == 1)
		{
			questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
		}
		
		if (elements[i].IsAnswer)
		{
            // Counted before the already-clicked check, so repeat taps on an answer picture also
            // add to corrects.
            questionlog.corrects += 1;
			if(!elements[i].IsUserClicked())
            {
                elements[i].ShowOnClickImage();
                // The picture's own clip goes through the question manager with the Question
                // animation state.
                PlayOnClickVoice(elements[i].OnClickSound);
                elements[i].PlayAnimation();
                elements[i].SetUserClicked();
                if (CheckFinalResult())
                {
                    PlayWinSound();
                    questionlog.finishedsuccessfully = 1;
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
            questionlog.fails += 1;
			PlayBadChoiceSound();
            // A wrong picture is never marked clicked, so it can be tapped again, and each tap
            // adds a failure.
            elements[i].ResetImage();
            elements[i].PlayAnimation();
        }

    }
    
    bool CheckFinalResult()
    {
        int answerCount = 0;
        int userAnswerCount = 0;
        for (int k = 0; k < elements.Count; k++)
        {
            if (elements[k].IsAnswer)
                answerCount++;
            if (elements[k].IsUserClicked())
                userAnswerCount++;
        }

        // Only answer pictures are ever marked clicked, so equal counts mean all of them have been
        // found: with two answers, the second distinct correct tap completes.
        if (userAnswerCount == answerCount)
        {
            return true;
        }
        else
            return false;
    }

    void PlayQuestionSound()
    {
		_questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question, QuestionSound);

    }



    void PlayOnClickVoice(AudioClip onClickVoice)
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question , onClickVoice);
    }


    void PlayGoodChoiceSound()
    {
        _questionManager.PlaySound(Resources.Load("General/GoodChoice") as AudioClip);
    }

    void PlayBadChoiceSound()
    {
        _questionManager.PlaySound(Resources.Load("General/BadChoice") as AudioClip);
    }

    void PlayWinSound()
    {
        _questionManager.PlaySound(Resources.Load("General/Win") as AudioClip);
    }


}
