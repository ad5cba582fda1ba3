/*
 * Sets up a question made of a single TypeZElement built from a prefab, plays the question sound
 * on Start, and asks QuestionManager for the next question when the element is clicked.
 */
using UnityEngine;
using UnityEngine.Events;

public class TypeZManager : MonoBehaviour
{
    public string QuestionID;
    public AudioClip QuestionSound;
    public AudioClip TrueAnswerSound;
    public AudioClip WrongAnswerSound;

    public TypeZElement elements;

    private QuestionManager _questionManager;

    /// <summary>
    /// Must run before Start, which plays the sound through _questionManager.
    /// </summary>
    public void Initial(QuestionTypeZ question, QuestionManager questionManager)
    {
        _questionManager = questionManager;

        QuestionSound = question.QuestionSound.clip;
        TrueAnswerSound = question.TrueAnswer.clip;
        WrongAnswerSound = question.WrongAnswer.clip;
        GameObject element = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeZ/TypeZElementObject"));
        element.transform.SetParent(transform);
        element.transform.name = "typeZElement";

        elements = element.GetComponent<TypeZElement>();

        element.GetComponent<TypeZElement>().Initial(question.element, this);
    }

    public void Start()
    {
        PlayQuestionSound();
        
    }


    private void PlayQuestionSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question, QuestionSound, null);
    }


    public void NextQuestion()
    {
		// The coroutine runs on this component, so it stops if this object is disabled or
		// destroyed.
		StartCoroutine(_questionManager.GetNextQuesionFromAd());
    }
}
