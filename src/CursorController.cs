/*
 * Hides the system pointer and moves a UI image to the mouse position each frame. The image shows
 * PressedCursor from the frame the left button goes down until it comes up. The whole root
 * persists across scene loads.
 */
using UnityEngine.UI;
using UnityEngine;

public class CursorController : MonoBehaviour {


    public RectTransform Cursor;


    public Image CursorImage;

    public Sprite DefaultCursor;
    public Sprite PressedCursor;

    // Use this for initialization
    void Awake ()
    {
        DontDestroyOnLoad(transform.root);
        UnityEngine.Cursor.visible = false;
        CursorImage.sprite = DefaultCursor;

    }

    // Update is called once per frame
    void Update ()
    {
        // The pointer is hidden again every frame in case anything turns it back on.
        if(UnityEngine.Cursor.visible)
        {
            UnityEngine.Cursor.visible = false;
        }
            
        if(Cursor)
        {
            Cursor.position = Input.mousePosition;
        }
        else
        {
            // When no Cursor is assigned, a child named "Cursor" is looked up, and it starts
            // following the mouse next frame.
            Cursor = transform.Find("Cursor").GetComponent<RectTransform>();
        }
    }

    void LateUpdate() {

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            CursorImage.sprite = PressedCursor;
        }

        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            CursorImage.sprite = DefaultCursor;
        }
    }
}
