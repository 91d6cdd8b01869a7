using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs an enumerator on its owner and keeps the last value it yielded in result, so callers can
/// read it while it runs and after it finishes.
/// </summary>
public class CoroutineCallback
{
    public Coroutine coroutine { get; private set; }
    public object result;
    private IEnumerator target;
    public CoroutineCallback(MonoBehaviour owner, IEnumerator target)
    {
        Debug.Log("Start process");
        this.target = target;
        coroutine = owner.StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        Debug.Log("Run");
        // Nested enumerators are passed back to Unity as yielded values, so Unity runs them while
        // result holds the enumerator itself.
        while (target.MoveNext())
        {
            result = target.Current;
            yield return result;
        }
    }
}
