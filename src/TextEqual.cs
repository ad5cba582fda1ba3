/*
 * Copies the target Text's string onto this object's Text every frame, writing only when the two
 * differ.
 */
using UnityEngine;

public class TextEqual : MonoBehaviour
{
    public UnityEngine.UI.Text targetText;

    private void Update()
    {
        if(GetComponent<UnityEngine.UI.Text>().text != targetText.text)
        {
            GetComponent<UnityEngine.UI.Text>().text = targetText.text;
        }
    }
}
