using UnityEngine;
using UnityEngine.UI;
using ZXing;
using DG.Tweening;

    /// <summary>
    /// Empty MonoBehaviour with no fields or methods to configure.
    /// </summary>
    public class ScanQR_Set : MonoBehaviour
    {
        
    }
