/*
 * Pauses the PlayableDirector on this object on request and skips the call if it is already
 * paused; Start must have run first.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelinePlayable : MonoBehaviour
{
    PlayableDirector playableDirector;
    private void Start()
    {
        playableDirector = GetComponent<PlayableDirector>();
    }

    public void Pause()
    {
        if (playableDirector.state == PlayState.Paused)
            return;

        playableDirector.Pause();
    }
}
