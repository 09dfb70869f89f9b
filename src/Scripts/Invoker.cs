using System;
using System.Collections;
using UnityEngine;

// Delayed calls on real time: they run while the game is paused (Time.timeScale == 0).
public static class Invoker
{
    static InvokerRunner runner;

    public static void InvokeDelayed(Action action, float delay)
    {
        if (!runner)
        {
            runner = new GameObject("Invoker").AddComponent<InvokerRunner>();
            UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
        }
        runner.StartCoroutine(Run(action, delay));
    }

    static IEnumerator Run(Action action, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        action();
    }

    class InvokerRunner : MonoBehaviour { }
}
