using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Holds references to a status label, a rotor transform and a list of progress squares for a
/// database pull screen.
/// </summary>
public class DatabasePullPDF : MonoBehaviour
{
    [SerializeField] private TMP_Text currentStatus;
    [SerializeField] private Transform rotor;
    public List<DatabasePullProgressSquare> squares = new List<DatabasePullProgressSquare>();
    [SerializeField] private CanvasGroup status;
}
