/*
 * Holds one traceable path: its image, its points, and a picture shown once the path is done.
 * TypeRManager sets the public fields, calls Initial, drives the path through SetState, and asks
 * Check whether all its points are passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TypeRPathElement : MonoBehaviour
{
    public int PathIndex;
    public Vector2 PathPosition;
    public Sprite TruePathPicture;
    public Vector2 FinishedPosition;
    public Sprite OnFinishedPicture;
    /// <summary>
    /// Filled by TypeRManager after Initial, so SetState and Check depend on that step.
    /// </summary>
    public List<TypeRPointElement> Points;
    public TypeRFinishedElement FinishedPictures;

    private GameObject PathesParent;
    private GameObject PointsParent;
    private GameObject FinishedParent;
    public enum PathState
    {
        active, deactive, reset, passed
    }
    /// <summary>
    /// Reads PathPosition, TruePathPicture, FinishedPosition and OnFinishedPicture, so these must
    /// be set before the call.
    /// </summary>
    public void Initial(GameObject pathesParent, GameObject pointsParent, GameObject finishedParent)
    {
        PointsParent = pointsParent;
        PathesParent = pathesParent;
        FinishedParent = finishedParent;
        transform.SetParent(PathesParent.transform);
        transform.name = "typeRPathElement";
        GetComponent<RectTransform>().localPosition = PathPosition;
        GetComponent<RectTransform>().localScale = Vector2.one;
        GetComponent<Image>().sprite = TruePathPicture;
        GetComponent<Image>().SetNativeSize();
        // Raycasts hit only fully opaque pixels, so the pointer counts as on the path only over
        // the drawn shape; Unity needs the sprite's texture to be readable for this.
        GetComponent<Image>().alphaHitTestMinimumThreshold = 1;

        // Finished Object
        FinishedPictures = Instantiate(Resources.Load<TypeRFinishedElement>("QuestionTypes/TypeR/TypeRFinishedElement"));
        FinishedPictures.transform.name = "typeRFinishedElement";
        FinishedPictures.transform.SetParent(FinishedParent.transform);
        FinishedPictures.GetComponent<Image>().sprite = OnFinishedPicture;
        FinishedPictures.GetComponent<RectTransform>().localPosition = FinishedPosition;
        FinishedPictures.Initial();
        FinishedPictures.SetState(TypeRFinishedElement.FinishedState.deactive);

    }

    /// <summary>
    /// reset leaves the path image as it is and only clears the points and hides the finished
    /// picture; passed hides the path and its points and shows the finished picture.
    /// </summary>
    public void SetState(PathState newState)
    {
        switch (newState)
        {
            case PathState.active:
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i].SetState(TypeRPointElement.PointState.active);
                }
                gameObject.SetActive(true);
                break;
            case PathState.deactive:
                gameObject.SetActive(false);
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i].SetState(TypeRPointElement.PointState.deactive);
                }
                break;
            case PathState.reset:

                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i].SetState(TypeRPointElement.PointState.reset);
                }
                FinishedPictures.SetState(TypeRFinishedElement.FinishedState.deactive);
                break;
            case PathState.passed:
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i].SetState(TypeRPointElement.PointState.deactive);
                }
                gameObject.SetActive(false);
                FinishedPictures.SetState(TypeRFinishedElement.FinishedState.active);
                break;
        }
    }

    /// <summary>
    /// True only if every point is passed; a path with no points is true.
    /// </summary>
    public bool Check()
    {
        bool IsFinished = true;
        for (int i = 0; i < Points.Count; i++)
        {
            if (!Points[i].IsPassed)
            {
                IsFinished = false;
            }
        }

        return IsFinished;
    }
}
