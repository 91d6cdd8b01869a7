using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelTitle : MonoBehaviour
{
    [SerializeField] private GameObject leftBridge;
    [SerializeField] private GameObject centreBridge;
    [SerializeField] private GameObject rightBridge;
}
