using UnityEngine;

/// <summary>
/// Has no behaviour yet; Start and Update are empty.
/// </summary>
public class YearCombo : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
