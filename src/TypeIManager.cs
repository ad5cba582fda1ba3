/*
 * Builds and runs one drag-and-drop matching question. Initial creates the log, loads an element
 * prefab for each data entry, parents it under this object and links each piece to its target by
 * index. Start waits one frame, renumbers every element by its list position, wires the
 * CheckResult and wrong-sound callbacks, then plays the question prompt. Each correct placement
 * calls CheckResult, which ends the question once every targeted draggable is placed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityPersianSupport;

public class TypeIManager : MonoBehaviour  {

	public string QuestionID;
	public List<TypeIElement> elements = new List<TypeIElement>();
	public AudioClip QuestionSound , TrueAnswerSound , WrongAnswerSound;

	public LogSystem.QLog questionlog;
	QuestionManager _questionManager;


	public void Initial(QuestionTypeI question , QuestionManager questionManager)
	{

		questionlog = new LogSystem.QLog();
		questionlog.orginalqid = question.OriginalQID;
		questionlog.qid = question.QID;
		questionlog.date = LogSystem.GetCurrentDate();
		
		_questionManager = questionManager;
		QuestionSound = question.QuestionSound.clip;
		TrueAnswerSound = question.TrueAnswer.clip;
		WrongAnswerSound = question.WrongAnswer.clip;


		for(int i = 0 ; i < question.Elements.Count ; i++)
		{
			GameObject typeIElement = Instantiate(Resources.Load<GameObject>("QuestionTypes/TypeI/TypeIElementObject"));
			typeIElement.transform.SetParent(this.transform);
			typeIElement.transform.name = "typeIElement";
			elements.Add(typeIElement.GetComponent<TypeIElement>());
			typeIElement.GetComponent<TypeIElement>().Initial(question.Elements[i]);
		}

		for (int i = 0; i < elements.Count; i++) {
			// DropableElementID is an index into elements. An out-of-range value such as -1 leaves
			// DropableObject null, so that piece matches no zone and is left out of the completion
			// count.
			int dropIndex = question.Elements[i].DropableElementID;
			if (0 <= dropIndex && dropIndex < elements.Count)
				elements[i].DropableObject = elements[dropIndex];

		}

	}

	IEnumerator Start()
	{
		yield return null;

		for(int i = 0; i < elements.Count; i++)
		{
			// Replaces the data's ElementID with the list index, which matches the indexing used
			// for DropableObject: a piece whose DropableElementID is 2 is correct only on
			// elements[2].
			elements[i].ElementID = i;
			elements[i].CheckResult = CheckResult;
			elements[i].PlayWrongSound = new TypeIElement.PlayWrongSoundDelegate(PlayWrongAnswerSound);

		}

		PlayQuestionSound();
	}


	public void CheckResult()
	{
		int correctAnsweredElement = 0;
		int totalnumber = 0;
		// Each check follows one correct placement, so corrects goes up by one.
		questionlog.corrects += 1;

		for (int i = 0; i < elements.Count; i++)
		{
			// Only draggables that have a target count toward completion.
			if (elements[i].Type == TypeIElement.TypeIElementType.Dragable && elements[i].DropableObject != null)
			{
				totalnumber++;
				if (elements [i].isOnSecondPos)
					correctAnsweredElement++;
			}
		}
		// With three targeted pieces, only the check that finds all three placed completes the
		// question; earlier checks change nothing but corrects.
		if (correctAnsweredElement == totalnumber)
		{
			questionlog.finishedsuccessfully = 1;
			questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);
			LogSystem.SetAnswerLog(questionlog);
			PlayTrueAnswerSound();
			PlayWinSound();
			_questionManager.GetNextQuesion();
		}
	}
	

	void PlayQuestionSound()
	{
		_questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question,QuestionSound);
	}

	void PlayTrueAnswerSound()
	{
		_questionManager.ChangeCharacterState(QuestionManager.AnimationState.TrueAnswer,TrueAnswerSound);
	}

	void PlayWrongAnswerSound()
	{
		_questionManager.ChangeCharacterState(QuestionManager.AnimationState.WrongAnswer,WrongAnswerSound);
	}

	void PlayWinSound()
	{
		_questionManager.PlaySound(Resources.Load("General/Win") as AudioClip);
	}
}
