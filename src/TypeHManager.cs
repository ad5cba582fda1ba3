/*
 * Runs a swap puzzle: Initial builds one tile per question element, and Start numbers them and
 * routes their clicks to OnClick. The first click selects a tile; a click on a second tile swaps
 * the two tiles' places and CurrentPosition values and clears both selections. After each swap
 * every tile is compared with its TruePosition. A full match logs the answer, plays the sounds and
 * asks the QuestionManager for the next question.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TypeHManager : MonoBehaviour
{
    public string QuestionID;
    public List<TypeHElement> elements = new List<TypeHElement>();
    public AudioClip QuestionSound;
    public AudioClip WrongAnswerSound;
    public AudioClip TrueAnswerSound;
    /// <summary>
    /// Index of the selected tile waiting for a partner, or -1 when none is selected.
    /// </summary>
    int ReadyTileIndex = -1;
    LogSystem.QLog questionlog = new LogSystem.QLog();
    QuestionManager _questionManager;
    public void Initial(QuestionTypeH question, QuestionManager questionManager)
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
            var typeHElementObj = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeH/TypeHElementObject"));
            typeHElementObj.transform.SetParent(this.transform);
            typeHElementObj.transform.name = "typeHElement";
            elements.Add(typeHElementObj.GetComponent<TypeHElement>());
            typeHElementObj.GetComponent<TypeHElement>().Initial(question.Elements[i]);
        }
    }
    public void Start()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].index = i;
            // CurrentPosition starts equal to the list index, so a tile begins in place only when
            // its TruePosition equals its index.
            elements[i].CurrentPosition = i;
            elements[i].managerOnClick = this.OnClick;
        }
        PlayQuestionSound();
    }
    public void OnClick(int i)
    {
        questionlog.tries++;
        if (questionlog.tries == 1)
        {
            questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
        }
        // Clicking a tile that is already selected still counts a try but does nothing else, so a
        // selection cannot be undone by clicking it again.
        if (!elements[i].IsReady())
        {
            elements[i].SetReady(true);
            // Example: click tile 2 and ReadyTileIndex becomes 2; then click tile 0. Their local
            // positions swap, tile 0 takes CurrentPosition 2 and tile 2 takes 0, both highlights
            // clear, and ReadyTileIndex goes back to -1.
            if (ReadyTileIndex >= 0 && elements[ReadyTileIndex].IsReady())
            {
                Vector2 pos1 = elements[i].GetComponent<RectTransform>().localPosition;
                elements[i].transform.localPosition = elements[ReadyTileIndex].transform.localPosition;
                elements[ReadyTileIndex].transform.localPosition = pos1;

                int ind1 = elements[i].CurrentPosition;
                elements[i].CurrentPosition = elements[ReadyTileIndex].CurrentPosition;
                elements[ReadyTileIndex].CurrentPosition = ind1;

                elements[ReadyTileIndex].SetReady(false);
                elements[i].SetReady(false);
                ReadyTileIndex = -1;
                if (CheckFinalResult())
                {
                    questionlog.finishedsuccessfully = 1;
                    questionlog.timetoanswer = LogSystem.GetTimeToAnswer(questionlog.date.TimeOfDay);
                    LogSystem.SetAnswerLog(questionlog);
                    PlayTrueAnswerSound();
                    PlayWinSound();
                    _questionManager.GetNextQuesion();
                    return;
                }
            }
            else
            {
                ReadyTileIndex = i;
            }
        }
    }
    /// <summary>
    /// Every tile is checked, non-button ones included; those never move, so each must have
    /// TruePosition equal to its index for the puzzle to be solvable. The loop stops at the first
    /// mismatch.
    /// </summary>
    private bool CheckFinalResult()
    {
        bool result = true;
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].CurrentPosition != elements[i].TruePosition)
            {
                result = false;
                break;
            }
        }
        return result;
    }
    void PlayQuestionSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.Question, this.QuestionSound);
    }
    void PlayTrueAnswerSound()
    {
        _questionManager.ChangeCharacterState(QuestionManager.AnimationState.TrueAnswer, this.TrueAnswerSound);
    }
    private void PlayWinSound()
    {
        _questionManager.PlaySound((AudioClip)Resources.Load("General/Win"));
    }
}
