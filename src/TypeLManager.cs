/*
 * Runs a question where the player must tap AnswerCount distinct clickable pictures. Initial fills
 * the log and creates the elements; Start numbers them and routes their clicks to OnClick. OnClick
 * counts every tap as a try but reacts only to a picture's first tap. Once the clicked count
 * reaches AnswerCount, the answer is logged and the next question is requested.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityPersianSupport;

public class TypeLManager : MonoBehaviour  {

	public string QuestionID;
	public List<TypeLElement> elements = new List<TypeLElement>();
	public AudioClip QuestionSound , TrueAnswerSound;
	public int AnswerCount;

	LogSystem.QLog questionlog;
	QuestionManager _questionManager;
	
	public void Initial(QuestionTypeL question , QuestionManager questionManager)
	{


		
		questionlog.orginalqid = question.OriginalQID;
		questionlog.qid = question.QID;
		questionlog.date = LogSystem.GetCurrentDate();
		
		_questionManager = questionManager;
		AnswerCount = question.AnswerCount;
		QuestionSound = question.QuestionSound.clip;
		TrueAnswerSound = question.TrueAnswer.clip;
		
		
		for(int i = 0 ; i < question.Elements.Count ; i++)
		{
			GameObject typeLElement = Instantiate(Resources.Load("QuestionTypes/TypeL/TypeLElementObject")) as GameObject;
			typeLElement.transform.SetParent(this.transform);
			typeLElement.transform.name = "typeAElement";
			elements.Add(typeLElement.GetComponent<TypeLElement>());
			typeLElement.GetComponent<TypeLElement>().Initial(question.Elements[i]);
		}
	}
	
	public void Start()
	{
		for (int i = 0 ; i < elements.Count ; i++)
		{
			elements[i].index = i;
			// Each element reports this index back, so OnClick can find it in elements.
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
		
		// A repeat tap on the same picture only adds to tries, so corrects counts distinct
		// pictures.
		if(!elements[i].IsUserClicked())
		{

            questionlog.corrects += 1;
			elements[i].ShowOnClickImage();
			elements[i].PlayOnClickSound();
			elements[i].PlayAnimation();
			elements[i].SetUserClicked();
			
			if(CheckFinalResult())
			{
				// Records the picture whose tap completed the question.
				questionlog.choicename = elements[i].Name;
				questionlog.finishedsuccessfully = 1;
				questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);
				LogSystem.SetAnswerLog(questionlog);
				PlayWinSound();
				_questionManager.GetNextQuesion();
			}
			else
				PlayGoodChoiceSound();
		}

	}
	
	/// <summary>
	/// Counts flagged elements against AnswerCount: with AnswerCount 3, the third distinct tap
	/// returns true. On success it also plays the true-answer prompt, so the caller's win sound
	/// follows it.
	/// </summary>
	bool CheckFinalResult()
	{
		int userClickCount = 0;
		for (int k = 0; k < elements.Count; k++)
		{
			if (elements [k].IsUserClicked())
				userClickCount++;
		}
		
		if(userClickCount == AnswerCount)
		{
			PlayTrueAnswerSound();
			return true;
		}
		return false;
	}
	
	void PlayQuestionSound()
	{
		_questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question, QuestionSound);
		
	}
	
	void PlayTrueAnswerSound()
	{
		_questionManager.ChangeCharacterState(QuestionManager.AnimationState.TrueAnswer , TrueAnswerSound);
	}
	
	void PlayGoodChoiceSound()
	{
		_questionManager.PlaySound(Resources.Load("General/GoodChoice") as AudioClip);
	}
	
	void PlayWinSound()
	{
		_questionManager.PlaySound(Resources.Load("General/Win") as AudioClip);
	}

}
