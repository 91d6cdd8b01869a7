using UnityEngine;

/// <summary>
/// Empty behaviour that does nothing at runtime.
/// </summary>
public class BuildPostProduction : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
