/*
 * Persists across scenes and loads each scene behind a transition. Load starts LoadAsync, which
 * fires the Start animation and waits until AnimationTrigger is called. It then loads the scene
 * asynchronously and fires End once loading completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour {
    private Animator animator;
    public bool trigger = false;

    void Start()
    {
        // The whole parent object survives scene loads, so this loader and its running coroutine
        // outlive the scenes they replace.
        DontDestroyOnLoad(transform.parent.gameObject);
        animator = GetComponent<Animator>();
        CleverKid.Shared.SceneLoader = this;
    }

    public void Load(string nextSceneName)
    {
        StartCoroutine(LoadAsync(nextSceneName));
    }

    public IEnumerator LoadAsync(string nextSceneName)
    {
        // The flag is cleared first, so a value left over from an earlier load cannot skip the
        // wait.
        trigger = false;
        animator.SetTrigger("Start");
        animator.ResetTrigger("End");

        while (!trigger)
        {
            yield return null;
        }

        var async = SceneManager.LoadSceneAsync(nextSceneName);

        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            yield return null;
            
        }

        animator.SetTrigger("End");
        animator.ResetTrigger("Start");

    }

    public void AnimationTrigger()
    {
        trigger = true;
    }
}
