using UnityEngine;

public class DisableOnMobile : MonoBehaviour
{
    /// <summary>
    /// Runs once on Start; the object stays hidden for the rest of a mobile build.
    /// </summary>
    void Start()
    {
        if (Constants.mobileBuild)
            gameObject.SetActive(false);
    }
}
