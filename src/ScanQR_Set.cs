using UnityEngine;
using UnityEngine.UI;
using Drawing;
using ZXing;
using GracesGames.Common.Scripts;
using GracesGames.SimpleFileBrowser.Scripts;
using DG.Tweening;

    public class ScanQR_Set : MonoBehaviour
    {
        
    }
