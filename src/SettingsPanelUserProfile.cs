using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelUserProfile : SubPanel
{
    [SerializeField] private TMP_Text emailAddress;
    [SerializeField] private TMP_Text systemState;
    [SerializeField] private TMP_Text versionNumber;
    [SerializeField] private TMP_Text databasePointer;

    [SerializeField] private DatabasePullPDF pullPDF;


    public override void OnOpen()
    {
        base.OnOpen();
        emailAddress.text = InspecRealm.instance.EnvironmentUnisave ? "Sample Org Tenant" : InspecRealm.instance.CurrentUserEmail;
        
        systemState.text = Util.IsInternetAvailable() ? "Connected" : "Working Offline";
        versionNumber.text = PatchVersion.Version;
        databasePointer.text = InspecRealm.GetEnvironment().ToString();
    }
}
