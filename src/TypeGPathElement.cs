/*
 * Represents one traceable path: its image, its points, and the picture that replaces it once it
 * is completed. Initial places the image and creates the hidden finished picture. TypeGManager
 * then fills Points and drives SetState and Check as the player traces.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TypeGPathElement : MonoBehaviour
{
    public int PathIndex;
    public Vector2 PathPosition;
    public Sprite TruePathPicture;
    public Vector2 FinishedPosition;
    public Sprite OnFinishedPicture;
    public List<TypeGPointElement> Points;
    public TypeGFinishedElement FinishedPictures;
    GameObject PathesParent;
    GameObject PointsParent;
    GameObject FinishedParent;

    public enum PathState
    { active, deactive, reset, passed };
    /// <summary>
    /// PathPosition, TruePathPicture, FinishedPosition and OnFinishedPicture must be set before
    /// this call, since it copies them onto the transforms and images.
    /// </summary>
    public void Initial(GameObject pathesParent, GameObject pointsParent, GameObject finishedParent)
    {
        PointsParent = pointsParent;
        PathesParent = pathesParent;
        FinishedParent = finishedParent;
        this.transform.SetParent(PathesParent.transform);
        this.transform.name = "typeGPathElement";
        this.GetComponent<RectTransform>().localPosition = PathPosition;
        this.GetComponent<RectTransform>().localScale = Vector2.one;
        this.GetComponent<Image>().sprite = this.TruePathPicture;
        this.GetComponent<Image>().SetNativeSize();
        // With a threshold of 1, raycasts hit only fully opaque pixels of the path sprite, so
        // transparent margins do not count as being on the path; Unity needs the sprite texture to
        // be readable for this.
        this.GetComponent<Image>().alphaHitTestMinimumThreshold = 1;
        FinishedPictures = Instantiate(Resources.Load<TypeGFinishedElement>("QuestionTypes/TypeG/TypeGFinishedElement"));
        FinishedPictures.transform.name = "typeGFinishedElement";
        FinishedPictures.transform.SetParent(FinishedParent.transform);
        FinishedPictures.GetComponent<Image>().sprite = this.OnFinishedPicture;
        FinishedPictures.GetComponent<RectTransform>().localPosition = this.FinishedPosition;
        FinishedPictures.Initial();
        FinishedPictures.SetState(TypeGFinishedElement.FinishedState.deactive);
    }
    public void SetState(PathState newState)
    {
        switch (newState)
        {
            // active shows the path and returns every point to white, unpassed and hittable.
            case PathState.active:
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i].SetState(TypeGPointElement.PointState.active);
                }
                this.gameObject.SetActive(true);
                break;
            case PathState.deactive:
                this.gameObject.SetActive(false);
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i].SetState(TypeGPointElement.PointState.deactive);
                }
                break;
            // reset keeps the path visible, clears each point's progress and hides the finished
            // picture again.
            case PathState.reset:
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i].SetState(TypeGPointElement.PointState.reset);
                }
                FinishedPictures.SetState(TypeGFinishedElement.FinishedState.deactive);
                break;
            // passed hides the path and its points and shows the finished picture in their place.
            case PathState.passed:
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i].SetState(TypeGPointElement.PointState.deactive);
                }
                this.gameObject.SetActive(false);
                FinishedPictures.SetState(TypeGFinishedElement.FinishedState.active);
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Returns true only if every point has IsPassed; a path with no points counts as complete at
    /// once.
    /// </summary>
    public bool Check()
    {

        bool result = true;
        for (int i = 0; i < Points.Count; i++)
        {
            if (!Points[i].IsPassed)
            {
                result = false;
            }
        }
        return result;
    }
}
