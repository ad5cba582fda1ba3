using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A page or popup that a UISystem shows. OverridePrevScreen makes the page take the place of the
/// page it was opened from, so Back from it skips that page.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public UnityEvent OnScreenStart = new UnityEvent();
    public UnityEvent OnScreenClose = new UnityEvent();
    public bool OverridePrevScreen;
}
