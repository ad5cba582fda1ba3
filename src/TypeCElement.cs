/*
 * Shows one picture of an ordered tap question and reports clicks to its manager by index. Initial
 * copies the picture, sound, flags, answer order and the two animation choices from the question
 * data. Start hooks the Button to managerOnClick. The manager then calls the feedback methods,
 * choosing the true or the wrong animation depending on whether the tap was accepted.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeCElement : MonoBehaviour
{
    public delegate void onClick(int index);
    public Vector2 Position;
    public Sprite Picture;
    public AudioClip OnClickSound;
    public Sprite OnClickPicture;
    public bool IsButton;
    public bool IsAnswer;
    public int OnTrueClickAnimation;
    public int OnWrongClickAnimation;
    /// <summary>
    /// This is the answer's position in the required order; the manager accepts it only straight
    /// after the answer one lower.
    /// </summary>
    public int AnswerIndex;

    public onClick managerOnClick;
    public int index;

    private bool isUserClicked = false;
    internal void Initial(QuestionTypeC.TypeCElement q)
    {
        Position = q.Position;
        Picture = q.Picture.sprite;
        OnClickSound = q.OnClickSound.clip;
        OnClickPicture = q.OnClickPicture.sprite;
        IsButton = q.IsButton;
        IsAnswer = q.IsAnswer;
        OnTrueClickAnimation = q.OnTrueClickAnimation;
        OnWrongClickAnimation = q.OnWrongClickAnimation;
        AnswerIndex = q.AnswerIndex;

        GetComponent<Image>().sprite = Picture;
        GetComponent<Image>().SetNativeSize();
        GetComponent<RectTransform>().localPosition = Position;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    private void Start()
    {
        if (IsButton == false)
        {
            gameObject.GetComponent<Button>().interactable = false;
            return;
        }

        // The delegate is read when the button fires, so it is found even if the manager's Start
        // sets it after this one.
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            this.managerOnClick(index);
        });
    }

    public bool IsUserClicked()
    {
        return isUserClicked;
    }
    public void SetUserClicked()
    {
        isUserClicked = true;
    }

    public void ShowOnClickImage()
    {
        if (OnClickPicture != null)
        {
            GetComponent<Image>().sprite = OnClickPicture;
            GetComponent<Image>().SetNativeSize();
        }

        // Switching the Button off after an accepted tap means a found answer cannot be clicked
        // again.
        GetComponent<Button>().interactable = false;

    }
    public void PlayOnClickSound()
    {
        if (OnClickSound != null)
        {
            GetComponent<AudioSource>().clip = OnClickSound;
            GetComponent<AudioSource>().Play();
        }

    }
    public void ResetImage()
    {
        GetComponent<Image>().sprite = Picture;
        GetComponent<Image>().SetNativeSize();
    }

    public void PlayTrueClickAnimation()
    {
        string aniamtionValue = "";

        // Values 0 and 1 select the two true triggers, and 2 and 3 the two wrong ones.
        // PlayWrongClickAnimation uses the same table with OnWrongClickAnimation.
        switch (OnTrueClickAnimation)
        {
            case 0: aniamtionValue = "TrueAnim1"; break;
            case 1: aniamtionValue = "TrueAnim2"; break;
            case 2: aniamtionValue = "WrongAnim1"; break;
            case 3: aniamtionValue = "WrongAnim2"; break;
        }

        GetComponent<Animator>().SetTrigger(aniamtionValue);
    }
    public void PlayWrongClickAnimation()
    {
        string aniamtionValue = "";

        switch (OnWrongClickAnimation)
        {
            case 0: aniamtionValue = "TrueAnim1"; break;
            case 1: aniamtionValue = "TrueAnim2"; break;
            case 2: aniamtionValue = "WrongAnim1"; break;
            case 3: aniamtionValue = "WrongAnim2"; break;
        }

        GetComponent<Animator>().SetTrigger(aniamtionValue);
    }
}
