/*
 * Shows one picture of a tap question and reports clicks to its manager. Initial copies the
 * picture, sounds, flags and position from the question data. Start hooks the Button to
 * managerOnClick with this element's index. The manager then calls the feedback methods and marks
 * correct picks with SetUserClicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeAElement : MonoBehaviour
{
    public delegate void onClick(int index);
    public Vector2 Position;
    public Sprite Picture;
    public AudioClip OnClickSound;
    public Sprite OnClickPicture;
    public bool IsButton;
    public bool IsAnswer;
    public int OnclickAnimation;
    public Material outlineMaterial;

    public onClick managerOnClick;
    public int index;

    private bool isUserClicked = false;
    public void Initial(QuestionTypeA.TypeAElement q)
    {
        Position = q.Position;
        Picture = q.Picture.sprite;
        OnClickSound = q.OnClickSound.clip;
        OnClickPicture = q.OnClickPicture.sprite;
        IsButton = q.IsButton;
        IsAnswer = q.IsAnswer;
        OnclickAnimation = q.OnClickAnimation;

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

        // The lambda reads managerOnClick when the button fires, not when it is added, so it works
        // whichever of this Start and the manager's Start runs first.
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            this.managerOnClick(index); });
    }

    public bool IsUserClicked()
    {
        return isUserClicked;
    }
    /// <summary>
    /// Nothing here sets it back to false. The manager uses it to ignore repeat taps on a found
    /// answer and to count found answers.
    /// </summary>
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
    }
    public void PlayOnClickSound()
    {
        if (OnClickSound != null)
        {
            GetComponent<AudioSource>().clip = OnClickSound;
            GetComponent<AudioSource>().Play();
        }
    }
    /// <summary>
    /// Puts back the original sprite at its native size, undoing ShowOnClickImage.
    /// </summary>
    public void ResetImage()
    {
        GetComponent<Image>().sprite = Picture;
        GetComponent<Image>().SetNativeSize();
    }

    public void PlayAnimation()
    {
        string aniamtionValue = "";

        // Values 0 and 1 pick the two true triggers, and 2 and 3 the two wrong triggers.
        switch (OnclickAnimation)
        {
            case 0: aniamtionValue = "TrueAnim1"; break;
            case 1: aniamtionValue = "TrueAnim2"; break;
            case 2: aniamtionValue = "WrongAnim1"; break;
            case 3: aniamtionValue = "WrongAnim2"; break;
        }

        GetComponent<Animator>().SetTrigger(aniamtionValue);
    }
}
