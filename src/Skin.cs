/*
 * Component whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class Skin: MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
