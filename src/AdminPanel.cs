using UnityEngine;
using UnityEngine.UI;
using Util = Util;

/// <summary>
/// Admin panel whose add button opens the create-user subpanel.
/// </summary>
public class AdminPanel : UIPanel
{
    [SerializeField] private Button addUserButton;
    [SerializeField] private AdminCreateUserSubpanel createUserSubPanel;
    [SerializeField] private AdminModifyUserSubpanel modifyUserSubPanel;

    [SerializeField] private AdminPersonnel adminPersonnel;
    [SerializeField] private GameObject adminPersonallBuildPoint;

    void OnEnable()
    {
        // Runs on every enable; OnDisable removes the add listener again.
        addUserButton.onClick.AddListener(()=> { CreateUser(); });

    }

    void OnDisable()
    {
        addUserButton.onClick.RemoveAllListeners();
    }

    private void CreateUser()
    {
        createUserSubPanel.Show(true);

    }
}
