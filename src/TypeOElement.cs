/*
 * A static picture for a typed-answer question, given its sprite, native size, position and unit
 * scale from the question data.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeOElement : MonoBehaviour {

	public Vector2 Position;
	public Sprite Picture;

	public void Initial(QuestionTypeO.ElementOType question)
	{
		Position = question.Position;
		Picture = question.Picture.sprite;
		
		GetComponent<Image>().sprite = Picture;
		GetComponent<Image>().SetNativeSize() ;
		GetComponent<RectTransform>().localPosition = Position;
		GetComponent<RectTransform>().localScale = Vector3.one;
	}
}
