/*
 * Switches between an active marker and an available marker for one user row. The static
 * OnUserUpdate broadcast makes each enabled instance show active only if it is the instance passed
 * in.
 */
using UnityEngine;
using UnityEngine.UI;

public class WGUserSetActive : MonoBehaviour
{
    public delegate void UserUpdate(WGUserSetActive e);
    /// <summary>
    /// Starts with a no-op handler so Invoke works with no subscribers.
    /// </summary>
    public static UserUpdate OnUserUpdate = (WGUserSetActive u) => { };


    [SerializeField] GameObject asActive;
    [SerializeField] GameObject asAvailable;

    [SerializeField] public Button bindAsActive;

    private void OnEnable()
    {
        OnUserUpdate += OnUser;
    }
    private void OnDisable()
    {
        OnUserUpdate -= OnUser;
    }

    void OnUser(WGUserSetActive e)
	{
        SetAsActive(e == this);
	}

    /// <summary>
    /// Exactly one of the two objects is visible at a time.
    /// </summary>
    public void SetAsActive(bool active)
    {
        asActive.SetActive(active);
        asAvailable.SetActive(!active);
    }
}
