/*
 * Runs a matching question where the player drags a line from one picture to its partner. Start
 * gives each element its pointer events and builds finalPairs, one normalized ID pair per partner
 * link. A drag creates a Line that follows the pointer. On release, the element under the pointer
 * decides the outcome: a correct pair keeps the line and locks both ends, and anything else
 * deletes it. When no pairs remain, the log is written and the QuestionManager moves on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TypeBManager : MonoBehaviour
{
    public List<TypeBElement> elements = new List<TypeBElement>();
    private List<Line> _lines = new List<Line>();

    public string QuestionID;
    public AudioClip QuestionSound;
    public AudioClip TrueAnswerSound;
    public AudioClip WrongAnswerSound;

    private LogSystem.QLog questionlog;

    /// <summary>
    /// Drag state is set in OnBeginDrag and PointerEnter, read in OnDrag and OnEndDrag, and cleared
    /// at the end of every drag.
    /// </summary>
    private Line _currentLine;
    private TypeBElement _startElement;
    private TypeBElement _endElement;
    private Vector2 _tempPosition;

    /// <summary>
    /// These are the pairs still to be matched, each stored as (smaller ID, larger ID) so the order
    /// of the two elements does not matter.
    /// </summary>
    List<Vector2Int> finalPairs = new List<Vector2Int>();

    private QuestionManager _questionManager;
    /// <summary>
    /// This must run before Start, which only wires up elements already in the list.
    /// </summary>
    public void Initial(QuestionTypeB question, QuestionManager questionManager)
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
            var obj = Instantiate(Resources.Load("QuestionTypes/TypeB/TypeBElementObject") as GameObject);

            obj.transform.SetParent(this.transform);
            obj.transform.name = "typeBElement";
            elements.Add(obj.GetComponent<TypeBElement>());
            obj.GetComponent<TypeBElement>().Initial(question.Elements[i]);
        }
    }

    public void Start()
    {
        for (int i = 0; i < elements.Count; i++)
            elements[i].Initial(this);

        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].DestinationElementID != -1)
            {
                // If element 2 names 5 and element 5 names 2, both add (2,5); the RemoveAll in
                // OnEndDrag clears both copies with one match.
                int min = Mathf.Min(elements[i].ElementID, elements[i].DestinationElementID);
                int max = Mathf.Max(elements[i].ElementID, elements[i].DestinationElementID);
                finalPairs.Add(new Vector2Int(min, max));
            }
        }

        PlayQuestionSound();
    }

    public void OnBeginDrag(BaseEventData eventData, TypeBElement element)
    {
        // Each drag counts as one try, whatever its result.
        questionlog.tries++;

        if (questionlog.tries == 1)
        {
            questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
        }

        _currentLine = Line.CreateLine(this.transform);
        _startElement = element;
    }
    public void OnDrag(BaseEventData eventData)
    {
        // The line is redrawn on every drag event so it follows the pointer from the start
        // element.
        _tempPosition = ((PointerEventData)eventData).position;
        _currentLine.Draw(_startElement.GetComponent<RectTransform>().position, _tempPosition);
    }
    public void OnEndDrag(BaseEventData eventData)
    {
        // _endElement is the element PointerEnter last set and PointerExit has not cleared. It is
        // null when the drag is released over empty space and equals the start when released back
        // on it.
        if (_startElement == null || _endElement == null || _startElement.ElementID == _endElement.ElementID)
        {
            questionlog.fails++;

            Destroy(_currentLine.gameObject);
            PlayBadChoiceSound();
        }
        else
        {
            // Either element may hold the pair's DestinationElementID, so a pair scores when dragged
            // from either side.
            if ((_startElement.DestinationElementID != -1 && _startElement.DestinationElementID == _endElement.ElementID)
                || (_endElement.DestinationElementID != -1 && _endElement.DestinationElementID == _startElement.ElementID))
            {
                questionlog.corrects++;

                // Moves the line's far end from the pointer to the end element's position, so the
                // kept line joins both pictures.
                _currentLine.Draw(_startElement.GetComponent<RectTransform>().position, _endElement.GetComponent<RectTransform>().position);

                _currentLine._start = _startElement;
                _currentLine._end = _endElement;

                _lines.Add(_currentLine);

                PlayGoodChoiceSound();
                // Disabling both EventTriggers means neither element can start a new drag or be
                // entered as a drop target.
                _startElement.SetSelectedState(this);
                _endElement.SetSelectedState(this);
                _startElement.PlayTrueAnimation();
                _endElement.PlayTrueAnimation();
                finalPairs.RemoveAll(p => (p.x == _startElement.ElementID && p.y == _endElement.ElementID) || (p.y == _startElement.ElementID && p.x == _endElement.ElementID));

                CheckFinalResult();
            }
            else
            {
                questionlog.fails++;

                Destroy(_currentLine.gameObject);

                PlayBadChoiceSound();
                PlayWrongAnswerSound();
                _startElement.PlayWrongAnimation();
                _endElement.PlayWrongAnimation();
            }
        }
        // The drag state is reset so the next OnBeginDrag starts from nothing.
        _currentLine = null;
        _startElement = null;
        _endElement = null;
    }

    public void PointerEnter(TypeBElement element)
    {
        _endElement = element;
        element.PlayPointerEnterAnimation();
    }
    public void PointerExit(TypeBElement element)
    {
        // This clears the end no matter which element was left, so only the element the pointer is
        // on at release counts.
        _endElement = null;
        element.PlayPointerExitAnimation();
    }


    private void CheckFinalResult()
    {
        // The count reaches zero once every link built in Start has been matched. Time to answer
        // is measured from the time of day stored in Initial.
        if (finalPairs.Count == 0)
        {
            questionlog.finishedsuccessfully = 1;
            questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);

            LogSystem.SetAnswerLog(questionlog);

            PlayTrueAnswerSound();
            PlayWinSound();
            _questionManager.GetNextQuesion();
        }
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
