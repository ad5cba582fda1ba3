/*
 * One touch point on a path: SetState switches its visibility, its raycast target and IsPassed,
 * which TypeRPathElement.Check reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeRPointElement : MonoBehaviour
{
    public int PathIndex;
    public int PointIndex;
    public Vector2 Position;
    public Sprite Picture;
    public bool IsPassed;
    public enum PointState
    {
        deactive, active, trueHit,wrongHit,reset
    }
    /// <summary>
    /// Position and Picture must be set before this call; alpha threshold 1 limits hits to opaque
    /// pixels.
    /// </summary>
    public void Initial(int pathIndex,int pointIndex,GameObject PointParent)
    {
        IsPassed = false;
        transform.name = "Point";
        transform.SetParent(PointParent.transform);
        GetComponent<RectTransform>().localPosition = Position;
        GetComponent<RectTransform>().localScale = Vector2.one;
        GetComponent<Image>().sprite = Picture;
        GetComponent<Image>().SetNativeSize();
        GetComponent<Image>().alphaHitTestMinimumThreshold = 1;
    }

    public void SetState(PointState newState)
    {
        switch (newState)
        {
            case PointState.deactive:
                // Points sit under PointsObject, not under their path, so they are hidden here.
                gameObject.SetActive(false);
                IsPassed = false;
                GetComponent<Image>().color = Color.white;
                break;
            case PointState.active:
                gameObject.SetActive(true);
                IsPassed = false;
                GetComponent<Image>().raycastTarget = true;
                break;
            
            // Turning off the raycast target keeps a passed point from being hit again and read as
            // a wrong point once currentPointIndex has moved past it.
            case PointState.trueHit:
                IsPassed = true;
                GetComponent<Image>().raycastTarget = false;
                break;

            case PointState.reset:
                IsPassed = false;
                GetComponent<Image>().raycastTarget = true;
                break;
            // A wrong point also takes no raycasts until reset or active turns them back on.
            case PointState.wrongHit:
                IsPassed = false;
                GetComponent<Image>().raycastTarget = false;
                break;

        }
    }
}
