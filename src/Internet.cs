using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Provides a globally accessible, singleton‐based mechanism to monitor and notify connectivity changes.
/// </summary>
/// <remarks>
/// Place exactly one instance of this MonoBehaviour in your boot scene. Use <see cref="instance"/> to
/// subscribe to <see cref="OnInternetAvailabilityChanged"/> or query <see cref="internetAvailable"/>.
/// </remarks>
public class Internet : MonoBehaviour
{
    [Tooltip("Interval in seconds between connectivity checks.")]
    [SerializeField] private float checkInterval = 5f;

    private bool _lastStatus;

    /// <summary>
    /// Singleton accessor for the Internet manager.
    /// </summary>
    public static Internet instance { get; private set; }

    /// <summary>
    /// Gets the latest known connectivity status.
    /// </summary>
    public static bool internetAvailable
    {
        // Before any instance has run Awake, this probes connectivity directly on each access
        // instead of returning a cached value.
        get
        {
            // fallback if instance isn’t ready yet
            if (instance == null)
                return Util.IsInternetAvailable();
            return instance._lastStatus;
        }
    }

    /// <summary>
    /// Raised whenever internet connectivity goes from lost→available or available→lost.
    /// Handlers receive <c>true</c> when connectivity is restored, <c>false</c> when it is lost.
    /// </summary>
    public static event Action<bool> OnInternetAvailabilityChanged;

    private void Awake()
    {
        // A duplicate instance destroys its whole GameObject, including any other components on
        // it, so the first instance survives scene loads.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        // initial sync
        _lastStatus = Util.IsInternetAvailable();
    }

    private void OnEnable()
    {
        // Polling restarts whenever the component is re-enabled, and OnDisable stops it, so no
        // changes are reported while disabled.
        if (instance != this)
            return;
        StartCoroutine(CheckRoutine());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator CheckRoutine()
    {
        while (true)
        {
            bool current = Util.IsInternetAvailable();
            // Subscribers hear only transitions; read internetAvailable for the current state.
            if (current != _lastStatus)
            {
                _lastStatus = current;
                OnInternetAvailabilityChanged?.Invoke(current);
            }
            yield return new WaitForSeconds(checkInterval);
        }
    }
}
