using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row in the personnel list; its modify button passes this row's email to the shared modify
/// subpanel.
/// </summary>
public class AdminPersonnel : MonoBehaviour
{
    [SerializeField] private TMP_Text emailAddress;
    [SerializeField] private Button modify;
    public void Set(AdminModifyUserSubpanel modifyUserPanel ,string emailAddress)
    {
        this.emailAddress.text = emailAddress;

        // Set adds a listener each call, so calling Set twice on one row fires both captured
        // addresses.
        modify.onClick.AddListener(() => {modifyUserPanel.Set(emailAddress); });
    }
}
