using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one screen at a time and keeps the way back. Switching closes every registered screen and
/// the current one, registered or not, then opens the new one; switching to a screen on the way
/// back goes back to it.
/// </summary>
public class UISystem : MonoBehaviour
{
    protected List<UIScreen> Screens = new List<UIScreen>();
    private readonly Stack<UIScreen> history = new Stack<UIScreen>();
    private UIScreen currentScreen;

    public void SwitchScreens(UIScreen screen)
    {
        if (history.Contains(screen))
        {
            // A screen on the way back is returned to: the screens opened after it are dropped.
            while (history.Pop() != screen) { }
        }
        else if (currentScreen != null && currentScreen != screen && !screen.OverridePrevScreen)
        {
            history.Push(currentScreen);
        }
        Open(screen);
    }

    /// <summary>
    /// Back: reopens the screen this one was opened from. Does nothing on the first screen.
    /// </summary>
    public void GoToPrevScreen()
    {
        while (history.Count > 0)
        {
            var previous = history.Pop();
            if (previous != null && previous != currentScreen)
            {
                Open(previous);
                return;
            }
        }
    }

    /// <summary>
    /// Opens the first registered screen that the scene starts with shown.
    /// </summary>
    public virtual void ShowFirstScreen()
    {
        var first = Screens.Find(s => s.gameObject.activeSelf);
        if (first != null)
        {
            Open(first);
        }
    }

    private void Open(UIScreen screen)
    {
        foreach (var s in Screens)
        {
            if (s != screen)
            {
                Close(s);
            }
        }
        if (currentScreen != null && currentScreen != screen)
        {
            Close(currentScreen);
        }
        currentScreen = screen;
        screen.gameObject.SetActive(true);
        screen.OnScreenStart.Invoke();
    }

    private void Close(UIScreen screen)
    {
        if (screen.gameObject.activeSelf)
        {
            screen.gameObject.SetActive(false);
            screen.OnScreenClose.Invoke();
        }
    }
}
