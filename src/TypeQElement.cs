/*
 * A picture on a choose-the-right-pictures question, placed from its data in Initial; IsAnswer
 * marks it as one the player should tap. As a button it reports its index to the manager on click;
 * otherwise its Button is non-interactable. The manager drives its clicked flag, images and
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeQElement : MonoBehaviour {

	public delegate void onClick(int index);

	public Vector2 Position;
	public Sprite Picture;
	/// <summary>
	/// Not played here; the manager passes it to the question manager's character as the click
	/// reaction.
	/// </summary>
	public AudioClip OnClickSound;
	public Sprite OnClickPicture;
	public bool IsButton;
	public bool IsAnswer;
	public int OnclickAnimation;
	public onClick managerOnClick;
    public int index;

	 bool isUserClicked;
	

	public void Initial(QuestionTypeQ.TypeQElement q)
	{
		Position = q.Position;
		Picture = q.Picture.sprite;
		OnClickSound = q.OnClickSound.clip;
		OnClickPicture = q.OnClickPicture.sprite;
		IsButton = q.IsButton;
		IsAnswer = q.IsAnswer;
		OnclickAnimation = q.OnClickAnimation;

		GetComponent<Image>().sprite = Picture;
		GetComponent<Image>().SetNativeSize() ;
		GetComponent<RectTransform>().localPosition = Position;
		GetComponent<RectTransform>().localScale = Vector3.one;

    }
	
	void Start()
	{
		if(!IsButton)
			this.gameObject.GetComponent<Button>().interactable = false;
		else
		{
			GetComponent<Button>().onClick.AddListener(() =>{ 
				managerOnClick(index);
			});
		}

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
		if(OnClickPicture != null)
		{
			GetComponent<Image>().sprite = OnClickPicture;
			GetComponent<Image>().SetNativeSize() ;
		}
	}

	/// <summary>
	/// Used by the manager after a wrong tap to show the original sprite again.
	/// </summary>
	public void ResetImage()
	{
		GetComponent<Image>().sprite = Picture;
		GetComponent<Image>().SetNativeSize() ;
	}

	public void PlayAnimation()
	{
		string animMethod = "";
		switch (OnclickAnimation) {
		case 0:
			animMethod = "TrueAnim1";
			break;
		case 1:
			animMethod = "TrueAnim2";
			break;
		case 2:
			animMethod = "WrongAnim1";
			break;
		case 3:
			animMethod = "WrongAnim2";
			break;
		}
		GetComponent<Animator>().SetTrigger(animMethod);
	}
}
