/*
 * Eases the slider toward the highest percentage reported so far; UpdateProgress never lowers it,
 * so only ResetState brings it back to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{
    public Slider slider;
    int percentage = 0;

    public void UpdateProgress(int _percentage)
    {
        percentage = Mathf.Max(percentage, _percentage);
    }

    void Update()
    {
		slider.value = Mathf.Lerp (slider.value, percentage / 100.0f, Time.deltaTime * 5);
    }
    public void ResetState()
    {
        percentage = 0;
    }
}
