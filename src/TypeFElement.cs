/*
 * Shows one rotatable tile. Initial copies its picture, position, button flag and TrueState from
 * the question data. Start forwards Button clicks to managerOnClick with this element's index, and
 * RotateElement turns the tile a further -90 degrees about z on each call.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeFElement : MonoBehaviour
{
    public delegate void onClick(int index);
    public Vector2 Position;
    public Sprite Picture;
    public bool IsButton;
    public int TrueState;
    public int CurrentState;
    public onClick managerOnClick;
    public int index;

    public void Initial(QuestionTypeF.TypeFElement q)
    {
        Position = q.Position;
        Picture = q.Picture.sprite;
        IsButton = q.IsButton;
        TrueState = q.TrueState;

        GetComponent<Image>().sprite = Picture;
        GetComponent<Image>().SetNativeSize();
        GetComponent<RectTransform>().localPosition = Position;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    private void Start()
    {
        // A tile that is not a button gets no listener and stays non-interactable.
        if (IsButton == false)
        {
            gameObject.GetComponent<Button>().interactable = false;
            return;
        }

        GetComponent<Button>().onClick.AddListener(delegate () {
            this.managerOnClick(index); });
    }

    public void RotateElement()
    {
        // Each call turns the tile by exactly minus 90 degrees about z.
        transform.Rotate(new Vector3(0, 0, -90));
    }
    public void ResetImage()
    {
        GetComponent<Image>().sprite = Picture;
        GetComponent<Image>().SetNativeSize();
    }
}
