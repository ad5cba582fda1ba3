using UnityEngine;

/// <summary>
/// Counts game time from StartTimer until StopTimer.
/// </summary>
public class Timer
{
    public enum FormatMode { MM_SS }

    public bool isTimerRunning { get; private set; }
    private float startTime;

    public void StartTimer()
    {
        startTime = Time.time;
        isTimerRunning = true;
    }

    public void StopTimer()
    {
        isTimerRunning = false;
    }

    /// <summary>
    /// Starts the count again from zero.
    /// </summary>
    public void ResetTimer()
    {
        startTime = Time.time;
    }

    /// <summary>
    /// Seconds since the timer started.
    /// </summary>
    public float GetCurentTime()
    {
        return Time.time - startTime;
    }

    /// <summary>
    /// Whole seconds rounded up, as a countdown shows them: 75.4 seconds in MM_SS gives "01:16", and
    /// "00:00" only once no time is left.
    /// </summary>
    public string GetFormattedTime(float seconds, FormatMode mode)
    {
        int whole = Mathf.CeilToInt(seconds);
        return string.Format("{0:00}:{1:00}", whole / 60, whole % 60);
    }
}
