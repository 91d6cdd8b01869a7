/*
 * Component with empty Start and Update bodies; attaching it changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class MA_ConnectionStatus : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
