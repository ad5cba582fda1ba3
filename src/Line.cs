/*
 * Draws a UI bar between two points. CreateLine instantiates the line prefab behind its siblings.
 * Draw places the bar at the start point, sets its width to the distance between the points and
 * turns it toward the end point. _start and _end record which two elements a kept line joins.
 */
using UnityEngine;
using UnityEngine.UI;
public class Line : MonoBehaviour
{
    private RectTransform rectTransform;
    public TypeBElement _start;
    public TypeBElement _end;

    private void Start()
    {
        _start = null;
        _end = null;
        rectTransform = GetComponent<RectTransform>();
        // With raycasts off, the bar never catches pointer events, so elements under it still get
        // enter and exit while a line is dragged across them.
        GetComponent<Image>().raycastTarget = false;
    }

    public void Draw(Vector2 start, Vector2 end)
    {
        // Example: start (0,0) and end (3,4) give distance 5 and angle atan2(4,3), about 53.13
        // degrees.
        float distance = Mathf.Sqrt((start.x - end.x) * (start.x - end.x) + (start.y - end.y) * (start.y - end.y));
        float angle = Mathf.Rad2Deg * Mathf.Atan2(end.y - start.y, end.x - start.x);

        // Draw can be called on a fresh line before its Start has run, so the RectTransform is
        // looked up here as well.
        if (rectTransform == null)
            rectTransform = GetComponent<RectTransform>();

        rectTransform.position = start;
        rectTransform.sizeDelta = new Vector2(distance, rectTransform.sizeDelta.y);
        rectTransform.eulerAngles = new Vector3(0, 0, angle);
    }

    public static Line CreateLine(Transform managerTransform)
    {
        var obj = Instantiate(Resources.Load<GameObject>("QuestionTypes/TypeB/Line"));
        obj.transform.SetParent(managerTransform);
        // The first sibling renders first, so the line sits behind the elements that share its
        // parent.
        obj.transform.SetAsFirstSibling();
        return obj.GetComponent<Line>();
    }
}
