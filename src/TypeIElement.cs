/*
 * A drag-and-drop matching piece: each instance acts as a static picture, a draggable piece or a
 * drop zone, depending on Type. A drag starts in OnBeginDrag and follows the pointer in OnDrag.
 * While the piece hovers a drop zone, OnPointerEnter reparents it to that zone, and OnPointerExit
 * hands it back to the object named TypeIManager. OnDrop on the zone calls TrueAnswer when the
 * zone is the piece's DropableObject; OnEndDrag then sends any piece not placed through
 * WrongAnswer. The manager must assign CheckResult and PlayWrongSound before the first drop.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityPersianSupport;

public class TypeIElement : MonoBehaviour , IDropHandler , IPointerEnterHandler , IPointerExitHandler , IBeginDragHandler , IDragHandler , IEndDragHandler {


	public enum TypeIElementType
	{
		Picture,Dragable,Dropable
	}

	public delegate void CheckResultDelegate();
	public delegate void PlayWrongSoundDelegate();

	/// <summary>
	/// Set by casting the data's numeric type, so data values must follow this enum's order: 0
	/// Picture, 1 Dragable, 2 Dropable.
	/// </summary>
	public TypeIElementType Type;
	public int ElementID;

	public Vector2 Position, FinalPosition;
	public Sprite Picture;
	public AudioClip  OnTrueDragSound ,  OnWrongDragSound;
	public int OnTrueDragAnimation , OnWrongDragAnimation;

	//@only for dragable

	public TypeIElement DropableObject;
	/// <summary>
	/// Set by TrueAnswer and cleared at each drag start and on a wrong drop; the manager reads it
	/// to decide completion.
	/// </summary>
	public bool isOnSecondPos;
	public CheckResultDelegate CheckResult;
	public PlayWrongSoundDelegate PlayWrongSound;

	AudioSource SoundPlayer;

	public void Initial(QuestionTypeI.TypeIElement question)
	{

		Type = (TypeIElementType) question.Type;
		ElementID = question.ElementID;
		Position = question.Position;
		FinalPosition = question.FinalPosition;
		Picture = question.Picture.sprite;
		OnTrueDragSound = question.OnTrueDragSound.clip;
		OnWrongDragSound = question.OnWrongDragSound.clip;
		OnTrueDragAnimation = question.OnTrueDragAnimation;
		OnWrongDragAnimation = question.OnWrongDragAnimation;

		GetComponent<Image>().sprite = Picture;
		GetComponent<Image>().SetNativeSize() ;
		GetComponent<RectTransform>().localPosition = Position;
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	void Start()
	{
		SoundPlayer = GetComponent<AudioSource>();
	}

	/// <summary>
	/// A piece with no target is wrong on every zone; otherwise only the zone whose ElementID
	/// equals the target's ElementID counts.
	/// </summary>
	public bool IsTrueAnswer(int dropZoneElementID)
	{
		if(DropableObject != null )
		{
			if(dropZoneElementID == DropableObject.ElementID)
				return true;
			else
				return false;
		}

		return false;
	}

	public void TrueAnswer()
	{
		isOnSecondPos =true;
		Vector2 newPos = Vector2.zero;
		// OnPointerEnter made the piece a child of the drop zone, so subtracting the zone's local
		// position turns FinalPosition into zone-relative coordinates. A zone at (100, 50) with
		// FinalPosition (120, 40) gives (20, -10), which is (120, 40) in the manager's space.
		newPos.x = -transform.parent.GetComponent<RectTransform>().localPosition.x + FinalPosition.x;
		newPos.y = -transform.parent.GetComponent<RectTransform>().localPosition.y + FinalPosition.y;
		GetComponent<RectTransform>().localPosition = newPos;

		PlayTrueDragSound();
		PlayTrueAnimation();
		CheckResult();
	}

	public void WrongAnswer()
	{
		GameObject.Find("TypeIManager").gameObject.GetComponent<TypeIManager>().questionlog.fails += 1;

        isOnSecondPos = false;
		transform.SetParent(GameObject.Find("TypeIManager").transform);
        GetComponent<RectTransform>().localPosition = Position;
		PlayWrongSound ();
        PlayWrongDragSound();
		PlayWrongAnimation();
	}

	void PlayTrueDragSound()
	{
		SoundPlayer.clip = OnTrueDragSound;
		SoundPlayer.Play();
	}

	void PlayWrongDragSound()
	{
		SoundPlayer.clip = OnWrongDragSound;
		SoundPlayer.Play();
	}

	public void PlayTrueAnimation()
	{
		string trueMethod = "";
		// Indices 0 to 3 map to the triggers TrueAnim1, TrueAnim2, WrongAnim1 and WrongAnim2.
		// PlayWrongAnimation uses the same table, so either outcome can be set to any of the four.
		switch (OnTrueDragAnimation) {
		case 0:
			trueMethod = "TrueAnim1";
			break;
		case 1:
			trueMethod = "TrueAnim2";
			break;
		case 2:
			trueMethod = "WrongAnim1";
			break;
		case 3:
			trueMethod = "WrongAnim2";
			break;
		}
		GetComponent<Animator>().SetTrigger(trueMethod);
	}

	public void PlayWrongAnimation()
	{
		string wrongMethod = "";
		switch (OnWrongDragAnimation) {
		case 0:
			wrongMethod = "TrueAnim1";
			break;
		case 1:
			wrongMethod = "TrueAnim2";
			break;
		case 2:
			wrongMethod = "WrongAnim1";
			break;
		case 3:
			wrongMethod = "WrongAnim2";
			break;
		}
		GetComponent<Animator>().SetTrigger(wrongMethod);
	}

	#region DragAndDrop Implementation
	public void OnPointerEnter(PointerEventData eventData)
	{
		if(Type != TypeIElementType.Dropable)
			return;

		if (eventData.pointerDrag == null)
			return;

		// Only a zone reacts, and only while something is dragged; TrueAnswer's position math
		// relies on this reparenting.
		eventData.pointerDrag.transform.SetParent(transform);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if(Type != TypeIElementType.Dropable)
			return;

		if (eventData.pointerDrag == null)
			return;

		eventData.pointerDrag.transform.SetParent(GameObject.Find("TypeIManager").transform);
		

	}

	public void OnDrop(PointerEventData eventData)
	{
		if(Type != TypeIElementType.Dropable)
			return;

        TypeIElement dragElement = eventData.pointerDrag.gameObject.GetComponent<TypeIElement>();


		// OnDrop is raised before OnEndDrag on the dragged object, so a hit here sets
		// isOnSecondPos before the end-of-drag check; a wrong drop is counted there, once.
		if (dragElement.IsTrueAnswer (ElementID))
			dragElement.TrueAnswer ();
       
    }

	public void OnBeginDrag(PointerEventData eventData)
	{

		TypeIManager manager = GameObject.Find("TypeIManager").gameObject.GetComponent<TypeIManager>();
		
		manager.questionlog.tries += 1;
		
		if(manager.questionlog.tries == 1)
		{
			manager.questionlog.timeto_firstinteract = LogSystem.GetCurrentTime();
		}
		
		if(Type != TypeIElementType.Dragable)
			return;

		isOnSecondPos = false;
	
		// The piece stops catching raycasts so the pointer reaches the zone underneath; otherwise
		// the zone would get no enter or drop events.
		GetComponent<Image>().raycastTarget =false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if(Type != TypeIElementType.Dragable)
			return;


		transform.position = eventData.position;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if(Type != TypeIElementType.Dragable)
			return;


		GetComponent<Image>().raycastTarget = true;

		// If OnDrop did not mark the piece placed, it goes back through WrongAnswer. Otherwise
		// raycasts are turned off again so a placed piece cannot be dragged anew.
		if(!isOnSecondPos)
			WrongAnswer();
		else
			GetComponent<Image>().raycastTarget = false;

	}



	#endregion
}
