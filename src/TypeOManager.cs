/*
 * Runs a question answered by typing on an on-screen keyboard. Each key calls Input_Key with its
 * label, which appends up to three characters or handles the Confirm and Clear keys. Confirm
 * compares the typed string exactly with AnswerValue: a match logs success and moves on, while a
 * mismatch logs a failure and empties the input. Initial must run before Start, because Start's
 * prompt goes through the question manager that Initial sets.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityPersianSupport;

public class TypeOManager : MonoBehaviour {
	
	public string QuestionID;
	public List<TypeOElement> elements = new List<TypeOElement>();
	public AudioClip QuestionSound , TrueAnswerSound , WrongAnswerSound;
	public string AnswerValue;
	
	string InputString;
	public GameObject Keyboard;
	public GameObject InputObject;
	public Text InputTextObject;

	LogSystem.QLog questionlog;
	QuestionManager _questionManager;



	void Start()
	{
		InputString = "";
		PlayQuestionSound();
	}

	public void Confirm()
	{
		if (InputString == AnswerValue)
		{
			questionlog.corrects += 1;
			questionlog.finishedsuccessfully = 1;
			questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);
			LogSystem.SetAnswerLog(questionlog);
			PlayTrueAnswerSound();
			PlayWinSound();
			_questionManager.GetNextQuesion();
		}
		else
        {
			questionlog.fails += 1;
			PlayBadChoiceSound();
			PlayWrongAnswerSound();
			// Clearing after a miss lets the player type a fresh answer of up to three characters.
			Clear();
		}
	}

	public void Clear()
	{
		InputString = "";
		InputTextObject.text = "";
	}
	
	public void Initial(QuestionTypeO question, QuestionManager questionManager)
	{
		questionlog.orginalqid = question.OriginalQID;
		questionlog.qid = question.QID;
		questionlog.date = LogSystem.GetCurrentDate();
		
		_questionManager = questionManager;
		QuestionSound = question.QuestionSound.clip;
		TrueAnswerSound = question.TrueAnswer.clip;
		WrongAnswerSound = question.WrongAnswer.clip;
		AnswerValue = question.AnswerValue;
		for(int i = 0 ; i < question.Elements.Count ; i++)
		{
			GameObject typeOElement = Instantiate(Resources.Load("QuestionTypes/TypeO/TypeOElementObject")) as GameObject;
			typeOElement.transform.SetParent(this.transform);
			typeOElement.transform.name = "typeOElement";
			elements.Add(typeOElement.GetComponent<TypeOElement>());
			typeOElement.GetComponent<TypeOElement>().Initial(question.Elements[i]);
		}

		InputObject.GetComponent<Image>().sprite = question.InputObject.Picture.sprite;
		InputObject.GetComponent<Image>().SetNativeSize() ;
		InputObject.GetComponent<RectTransform>().localPosition = question.InputObject.Position;
		// Moved to the end of its siblings so it draws above the element pictures created just
		// before.
		InputObject.transform.SetAsLastSibling();
	}

	public void Input_Key(string _in)
	{
		// Every key, Confirm and Clear included, counts as a try.
		questionlog.tries += 1;
		
		if(questionlog.tries == 1)
		{
			questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
		}
		
		switch (_in)
		{
		case "Confirm":
			Confirm();
			break;
		case "Clear":
			Clear();
			break;
		default:
			// Keys past the third character are ignored. The display goes through
			// PersianFixer.FixText, but Confirm compares the raw InputString: for AnswerValue
			// "12", the keys 1, 2 and Confirm succeed.
			if (InputString.Length < 3)
			{
				InputString += _in;
				InputTextObject.text = PersianFixer.FixText(InputString);
			}
			break;
		}
		
	}

	void PlayQuestionSound()
	{
		_questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question,QuestionSound);
	}
	
	void PlayTrueAnswerSound()
	{
		_questionManager.ChangeCharacterState(QuestionManager.AnimationState.TrueAnswer , TrueAnswerSound);
		
	}
	void PlayWrongAnswerSound()
	{
		_questionManager.ChangeCharacterState(QuestionManager.AnimationState.WrongAnswer , WrongAnswerSound);
	}
	
	void PlayWinSound()
	{
		_questionManager.PlaySound(Resources.Load("General/Win") as AudioClip);
	}
	
	void PlayBadChoiceSound()
	{
		_questionManager.PlaySound(Resources.Load("General/BadChoice") as AudioClip);
	}

}
