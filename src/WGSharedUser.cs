/*
 * Shows a shared login's email after a bold label and keeps the UserObject in target.
 */
using TMPro;
using UnityEngine;

public class WGSharedUser : MonoBehaviour
{
    [SerializeField] TMP_Text title;

    [SerializeField] public UserObject target;

    public void Set( UserObject u)
    {
        target = u;
        string header = $"<b>Shared Login:</b> {u.email}" + "\t\t\t\t";
        title.text = header;
    }
}
