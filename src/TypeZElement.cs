/*
 * Shows one picture with a child button; a click logs OnClickLink, disables the button and tells
 * TypeZManager to move on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TypeZElement : MonoBehaviour
{
    public Vector2 PicturePosition;
    public Sprite Picture;

    public Vector2 ButtonPicturePosition;
    public Sprite ButtonPicture;

    public string OnClickLink;

    private TypeZManager manager;

    public void Initial(QuestionTypeZ.TypeZElement q,TypeZManager _manager)
    {
        manager = _manager;
        PicturePosition = q.PicturePosition;
        Picture = q.Picture.sprite;
        ButtonPicturePosition = q.ButtonPicturePosition;
        ButtonPicture = q.ButtonPicture.sprite;
        OnClickLink = q.OnClickLink;
        GetComponent<Image>().sprite = Picture;
        GetComponent<Image>().SetNativeSize();
        GetComponent<RectTransform>().localPosition = PicturePosition;
        GetComponent<RectTransform>().localScale = Vector3.one;
        // transform.Find searches only direct children, so the prefab needs a child named Button.
        transform.Find("Button").gameObject.GetComponent<Button>().onClick.AddListener(ButtonOnClick);
        transform.Find("Button").gameObject.GetComponent<Image>().sprite = ButtonPicture;
        transform.Find("Button").gameObject.GetComponent<Image>().SetNativeSize();
        transform.Find("Button").gameObject.GetComponent<RectTransform>().localPosition = ButtonPicturePosition;
        transform.Find("Button").gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
    }

    public void ButtonOnClick()
    {
        Debug.Log(OnClickLink);
        // With the button disabled, a second click cannot start another NextQuestion.
        transform.Find("Button").gameObject.GetComponent<Button>().interactable = false;
        manager.NextQuestion();
    }
}
