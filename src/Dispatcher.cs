using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions handed over from worker threads on the main thread, in the next frame. It lives on
/// across scenes.
/// </summary>
public class Dispatcher : MonoBehaviour
{
    public static Dispatcher Instance { get; private set; }

    private readonly Queue<Action> actions = new Queue<Action>();

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Invoke(Action action)
    {
        lock (actions)
        {
            actions.Enqueue(action);
        }
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (actions)
            {
                if (actions.Count == 0)
                {
                    return;
                }
                action = actions.Dequeue();
            }
            action();
        }
    }
}
