/*
 * A touch point on a path whose state decides its colour, whether raycasts can hit it and whether
 * it counts as passed; TypeGManager and TypeGPathElement set that state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TypeGPointElement : MonoBehaviour
{
    public int PathIndex;
    public int PointIndex;
    public Vector2 Position;
    public Sprite Picture;
    /// <summary>
    /// IsPassed becomes true only through trueHit; every other state clears it, and
    /// TypeGPathElement.Check reads it.
    /// </summary>
    public bool IsPassed;

    public enum PointState
    {
        deactive,
        active,
        trueHit,
        wrongHit,
        reset
    };
    public void Initial(int pathIndex, int pointIndex, GameObject PointParent)
    {
        IsPassed = false;
        this.transform.name = "Point";
        this.transform.SetParent(PointParent.transform);
        this.GetComponent<RectTransform>().localPosition = Position;
        this.GetComponent<RectTransform>().localScale = Vector2.one;
        this.GetComponent<Image>().sprite = Picture;
        this.GetComponent<Image>().SetNativeSize();
        // Raycasts register only over fully opaque pixels of the point sprite.
        this.GetComponent<Image>().alphaHitTestMinimumThreshold = 1;
    }
    public void SetState(PointState newState)
    {
        switch (newState)
        {
            // deactive hides the point and clears its progress without touching raycastTarget.
            case PointState.deactive:
                this.gameObject.SetActive(false);
                this.IsPassed = false;
                this.GetComponent<Image>().color = Color.white;
                break;
            case PointState.active:
                this.gameObject.SetActive(true);
                this.IsPassed = false;
                this.GetComponent<Image>().color = Color.white;
                this.GetComponent<Image>().raycastTarget = true;
                break;
            // Both hit states turn raycastTarget off, so a point under a held pointer is reported
            // once rather than every frame; active and reset turn it back on.
            case PointState.trueHit:
                this.IsPassed = true;
                this.GetComponent<Image>().color = Color.green;
                this.GetComponent<Image>().raycastTarget = false;
                break;
            case PointState.reset:
                this.IsPassed = false;
                this.GetComponent<Image>().color = Color.white;
                this.GetComponent<Image>().raycastTarget = true;
                break;
            case PointState.wrongHit:
                this.IsPassed = false;
                this.GetComponent<Image>().color = Color.red;
                this.GetComponent<Image>().raycastTarget = false;
                break;
            default:
                break;
        }

    }
}
