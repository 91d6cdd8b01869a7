using TMPro;
using UnityEngine;

/// <summary>
/// Start and Update have empty bodies, so this component does nothing per frame.
/// </summary>
public class WGUsers : MonoBehaviour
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
