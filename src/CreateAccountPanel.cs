using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Random = System.Random;

public class CreateAccountPanel : UIPanel
{
    public CreateAccountElements mobile;
    public CreateAccountElements desktop;

    public CreateAccountElements currentPlatform => Constants.mobileBuild ? mobile : desktop;
    
    private void Try() {
        currentPlatform.Map( currentPlatform, this);
    }
    public override void Start()
    {
        base.Start();
        // Only the active platform's button is wired up, so the other layout's register button
        // does nothing.
        currentPlatform.registerButton.onClick.AddListener(OnRegisterClicked);
        mobile.SetActive();
        desktop.SetActive();
    }

    public override void OnOpen()
    {
        base.OnOpen();
     

        currentPlatform.statusText.enabled = false;

    }

    /// <summary>
    /// async void: exceptions thrown by Register are not observed by any caller, and if one is
    /// thrown the panel remains blocked.
    /// </summary>
    public async void OnRegisterClicked() {
        Util.BlockPanelInteractivity( true, false);
        currentPlatform.statusText.enabled = true;
        currentPlatform.statusText.text = "Registering...";

        if( currentPlatform.password.text != currentPlatform.confirmPassword.text) {
            currentPlatform.statusText.text = "Password inputs do not match";
            Util.BlockPanelInteractivity( false, false);
            return;
        } else if( currentPlatform.password.text.Length < 7) {
            currentPlatform.statusText.text = "Password length needs to be greater than 7 characters.";
            Util.BlockPanelInteractivity( false, false);
            return;
        }

        var outcome = await InspecRealm.instance.Register( 
            currentPlatform.firstName.text, currentPlatform.lastName.text, currentPlatform.email.text, currentPlatform.password.text);
        // An empty outcome string means success; any other text is shown as the failure reason.
        if( outcome.Length == 0 ) {
            //successful
            Debug.Log( "outcome success");
            // The confirmation email is sent only after registration succeeds.
            SendGridEmailController.instance.OnAccountCreated( currentPlatform.email.text, currentPlatform.firstName.text);

            currentPlatform.statusText.text = "Logging in...";
            ContextTarget.ShowPanel( typeof(SearchPanel), true);
        } else {
            currentPlatform.statusText.text = "Failure: " + outcome;
        }
        // Interactivity is restored on both the success and the failure path.
        Util.BlockPanelInteractivity( false, false);
    }


    public class CreateAccountElements : PlatformFunctionShare {
        [SerializeField] public TMP_InputField firstName;
        [SerializeField] public TMP_InputField lastName;
        [SerializeField] public TMP_InputField email;
        [SerializeField] public TMP_InputField password;
        [SerializeField] public TMP_InputField confirmPassword;

        [SerializeField] public TMP_InputField mainPageEmail;
        [SerializeField] public TMP_InputField mainPagePassword;

        public TMP_Text statusText;
        public Button registerButton;
    }
  

}
