/*
 * Sorts the screen's width-to-height ratio once, in Awake, into 4:3, 16:9 or 20:9. When Enabled,
 * it then writes the Inspector scale and/or local position set for that ratio onto this object.
 * Because this runs only in Awake, later resolution or orientation changes are not applied.
 */
using UnityEngine;

public class AspectRatioFixer : MonoBehaviour {

    public bool Enabled = true ;

    protected float aspectRatioAmount = 0f;

    private float variance = 0.2f;

    public enum AspectRatio {  _20by9, _16by9, _4by3 };
    public AspectRatio aspectRatio;

	// Use this for initialization
	void Awake () {

        // The float casts avoid integer division, which would truncate. For example, 1920x1080
        // gives 1.777..., which lands in the 16:9 band below.
        aspectRatioAmount = (float)Screen.width / (float)Screen.height;

        // Each test accepts ratios within 0.1 of a reference: 4:3 covers 1.23 to 1.43, 16:9 covers
        // 1.67 to 1.87, and 20:9 covers 2.12 to 2.32. A ratio in no band, such as 1.6, leaves
        // aspectRatio at its serialized value.
        if (aspectRatioAmount + 0.1f >= 1.33 && aspectRatioAmount - 0.1f <= 1.33)
        {
            Debug.Log("aspect ratio: 4:3");
            aspectRatio = AspectRatio._4by3;
        }
        else if (aspectRatioAmount + 0.1f >= 1.77 && aspectRatioAmount - 0.1f <= 1.77)
        {
            Debug.Log("aspect ratio: 16:9");
            aspectRatio = AspectRatio._16by9;
        }
        else if (aspectRatioAmount + 0.1f >= 2.22 && aspectRatioAmount - 0.1f <= 2.22)
        {
            Debug.Log("aspect ratio: 20:9");
            aspectRatio = AspectRatio._20by9;
        }

        // With Enabled off, the ratio is still detected and logged, but the transform is left
        // untouched.
        if (Enabled)
        {
            switch (aspectRatio)
            {
                case AspectRatio._20by9:

                    Debug.Log("aspect ratio: 20:9");

                    if (AdjustScale)
                    {
                        transform.localScale = _20by9Size;
                    }

                    if (AdjustPosition)
                    {
                        transform.localPosition = _20by9Pos;
                    }

                    break;

                case AspectRatio._16by9:

                    Debug.Log("aspect ratio: 16:9");

                    if (AdjustScale)
                    {
                        GetComponent<UnityEngine.UI.Image>().transform.localScale = _16by9Size;
                    }

                    if (AdjustPosition)
                    {
                        transform.localPosition = _16by9Pos;
                    }

                    break;

                case AspectRatio._4by3:

                    Debug.Log("aspect ratio: 4:3");

                    if (AdjustScale)
                    {
                        GetComponent<UnityEngine.UI.Image>().transform.localScale = _4by3Size;
                    }

                    if (AdjustPosition)
                    {
                        transform.localPosition = _4by3Pos;
                    }

                    break;
            }
        }

	}

    /// <summary>
    /// Scale defaults to unit size and position to the origin. AdjustPosition starts off, so by
    /// default only scale is written.
    /// </summary>
    [Header("Adjust Scale")]
    public bool AdjustScale = true;
    public Vector3 _4by3Size = new Vector3(1, 1, 1);
    public Vector3 _16by9Size = new Vector3(1, 1, 1);
    public Vector3 _20by9Size = new Vector3(1, 1, 1);

    [Header("Adjust Position")]
    public bool AdjustPosition = false;
    public Vector3 _4by3Pos = new Vector3(0, 0, 0);
    public Vector3 _16by9Pos = new Vector3(0, 0, 0);
    public Vector3 _20by9Pos = new Vector3(0, 0, 0);
}
