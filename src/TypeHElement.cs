/*
 * A tile in a swap puzzle that holds its picture, its place in the layout and the position it must
 * end at, and forwards button clicks to the manager through managerOnClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeHElement : MonoBehaviour
{
    public Vector2 Position;
    public Sprite Picture;
    public bool IsButton;
    public int TruePosition;
    public int CurrentPosition;
    bool isReady = false;

    public delegate void OnClick(int index);

    public OnClick managerOnClick;
    public int index;

    public void Initial(QuestionTypeH.TypeHElement q)
    {
        this.Position = q.Position;
        this.Picture = q.Picture.sprite;
        this.IsButton = q.IsButton;
        this.CurrentPosition = q.CurrentPosition;
        this.TruePosition = q.TruePosition;

        this.GetComponent<Image>().sprite = Picture;
        this.GetComponent<Image>().SetNativeSize();
        this.GetComponent<RectTransform>().localPosition = Position;
        this.GetComponent<RectTransform>().localScale = Vector3.one;
    }
    void Start()
    {
        // CurrentPosition starts as the tile's index, replacing the value copied in Initial. The
        // listener reads index and managerOnClick only when clicked, so it works whether this
        // Start runs before or after the manager's.
        CurrentPosition = index;
        if (!IsButton)
        {
            // Tiles that are not buttons cannot be clicked, so the manager never swaps them.
            this.gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.gameObject.GetComponent<Button>().onClick.AddListener(() => managerOnClick(index));
        }
    }

    public bool IsReady()
    {
        return isReady;
    }
    /// <summary>
    /// The Outline component serves as the selection highlight.
    /// </summary>
    public void SetReady(bool status)
    {
        isReady = status;
        this.GetComponent<Outline>().enabled = status;
    }
    public void ResetImage()
    {
        this.GetComponent<Image>().sprite = this.Picture;
        this.GetComponent<Image>().SetNativeSize();
    }
}
