using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Subpanel showing the email of the user being modified, with a delete button.
/// </summary>
public class AdminModifyUserSubpanel : AdminUserSubpanel
{
    [SerializeField] private Button deleteAccount;

    [SerializeField] private TMP_Text emailAddresss;

    public void Set(string emailAddress)
    {
        emailAddresss.text = emailAddress;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Added on each enable and removed in OnDisable, so one click runs the handler once.
        deleteAccount.onClick.AddListener(() => { DeleteAccount(); });
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        deleteAccount.onClick.RemoveAllListeners();
    }
    private void DeleteAccount()
    {
    }

}
