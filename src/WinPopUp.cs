/*
 * Passes its AnimationFinished call on to the assigned QuestionManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinPopUp : MonoBehaviour
{
    public QuestionManager manager;

    public void AnimationFinished()
    {
        manager.AnimationFinished();
    }
}
