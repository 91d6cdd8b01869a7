using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the serialized selection visuals and click button for one company access entry; no
/// behaviour is attached here.
/// </summary>
public class AdminCompanyAccess : MonoBehaviour
{
    [SerializeField] private Image selectedInner;
    [SerializeField] private Image selectedOuter;
    [SerializeField] private Image tick;
    [SerializeField] private Button onCompanyClicked;
}
