using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineHelper : MonoBehaviour
{
    private static CoroutineHelper _instance;

    /// <summary>
    /// Keeps only the first instance and keeps it alive across scene loads; any duplicate is
    /// destroyed.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Creates a host object on demand, so this works even when no helper was placed in the scene.
    /// That created host is not marked DontDestroyOnLoad, so a scene load destroys it along with
    /// its coroutines.
    /// </summary>
    public static Coroutine StartStaticCoroutine(IEnumerator coroutine)
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject("CoroutineHelper");
            _instance = obj.AddComponent<CoroutineHelper>();
        }

        return _instance.StartCoroutine(coroutine);
    }

    public static Coroutine StartStaticCoroutine(Func<object[], IEnumerator> coroutine, params object[] args)
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject("CoroutineHelper");
            _instance = obj.AddComponent<CoroutineHelper>();
        }

        return _instance.StartCoroutine(coroutine(args));
    }

    /// <summary>
    /// Does nothing when there is no host object.
    /// </summary>
    public static void StopStaticCoroutine(Coroutine coroutine)
    {
        if (_instance != null)
        {
            _instance.StopCoroutine(coroutine);
        }
    }
}
