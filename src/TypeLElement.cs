/*
 * A picture on a tap-to-find question, placed from its data in Initial. When flagged as a button,
 * a click reports its list index to the manager through managerOnClick; otherwise its Button is
 * made non-interactable. The manager drives its clicked flag, alternate image, sound and
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeLElement : MonoBehaviour {

	public delegate void onClick(int index);

	public Vector2 Position;
	public Sprite Picture;
	public AudioClip OnClickSound;
	public Sprite OnClickPicture;
	public bool IsButton;
	public int OnclickAnimation;
	/// <summary>
	/// Taken from the picture's name; the manager logs it as the choice that finished the question.
	/// </summary>
	public string Name;
	public onClick managerOnClick;
	public int index;

	 bool isUserClicked;

	public void Initial(QuestionTypeL.TypeLElement q)
	{
		Position = q.Position;
		Picture = q.Picture.sprite;
		OnClickSound = q.OnClickSound.clip;
		OnClickPicture = q.OnClickPicture.sprite;
		IsButton = q.IsButton;
		OnclickAnimation = q.OnClickAnimation;
		Name = q.Picture.name;
		
		GetComponent<Image>().sprite = Picture;
		GetComponent<Image>().SetNativeSize() ;
		GetComponent<RectTransform>().localPosition = Position;
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	void Start()
	{
		if(!IsButton)
		{
			gameObject.GetComponent<Button>().interactable = false;
		}
		else
		{
			// The delegate is read when the click happens, not here, so it only needs to be set
			// before the first click.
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
		// Without an alternate image, the current sprite stays.
		if(OnClickPicture != null)
		{
			GetComponent<Image>().sprite = OnClickPicture;
			GetComponent<Image>().SetNativeSize() ;
		}
	}

	public void PlayOnClickSound()
	{
		if(OnClickSound != null)
		{
			GetComponent<AudioSource>().clip = OnClickSound;
			GetComponent<AudioSource>().Play(); 
		}
	}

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
