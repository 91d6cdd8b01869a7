using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Util = Util;

/// <summary>
/// Subpanel for creating a user; the email field is reset each time it is shown.
/// </summary>
public class AdminCreateUserSubpanel : AdminUserSubpanel
{
    [SerializeField] private Button createAccount;
    [SerializeField] private Button cancelCreation;
    [SerializeField] private TMP_InputField emailAddressField;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Listeners are added on every enable and removed in OnDisable, so they never stack.
        createAccount.onClick.AddListener(()=> { CreateAccount(); });
        cancelCreation.onClick.AddListener(() => { Show(false); });
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        createAccount.onClick.RemoveAllListeners();
        cancelCreation.onClick.RemoveAllListeners();
    }

    public override void Show(bool show)
    {
        // Only cleared on show, so hiding keeps the typed address until the next show.
        if (show) emailAddressField.text = "";
        base.Show(show);
    }


    private void CreateAccount()
    {
    }
}
