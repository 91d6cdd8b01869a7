/*
 * Drives the login screen. It picks the mobile or desktop widget set, wires its controls, then on
 * start asks RCGate whether the system is locked and, if not, tries to connect. The connection
 * takes one of three routes: the Unisave environment connects and waits for remote sync, a stored
 * user is logged in automatically, or the form is left for manual login. Successful paths end in
 * GotoNextPage, which shows the target panel, hides this one and fires Constants.onLogin.
 * DisableInteraction is the shared busy switch: it blocks input, runs the spinner and cycles
 * status messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Realms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Unisave;

public class LoginPanel : UIPanel
{
    public GameObject realmSunset;
    [SerializeField] private RealmLocal local;
    /// <summary>
    /// Every widget access goes through this property; only the set it returns receives listeners
    /// in Start.
    /// </summary>
    public LoginElements currentPlatform => Constants.mobileBuild ? mobile : desktop;

    public Color selectedColor;
    public Color selectedBackingColor;
    public Color nonSelectedColor;
    public Color nonSelectedBackingColor;

    private void OnValidate()
    {
        mobile.SetActive();
        desktop.SetActive();
    }
    public LoginElements mobile;
    public LoginElements desktop;
    private bool internetAvailable;
    private bool serverResponding;

    /// <summary>
    /// While interaction is disabled, UpdateStatusText shows one of these every five seconds,
    /// wrapping to the first after the last.
    /// </summary>
    private List<string> statusBuildMessage = new List<string> {
        "Processing login request...",
        "Verifying user information...",
        "Accessing necessary resources...",
        "Loading user configurations...",
        "Maintaining data synchronization...",
        "Applying user environment settings...",
        "Conducting routine security protocols...",
        "Ensuring operational integrity...",
        "Performing system health checks...",
        "Optimizing user experience...",
        "Securing communication channels...",
        "Monitoring system performance...",
        "Updating session details..."
    };
    public bool autoLogin = true;
    
    void Try()    
    {
        currentPlatform.Map(this, desktop);
    }
    public override void Start()
    {
        base.Start();
        mobile.SetActive();
        desktop.SetActive();

        currentPlatform.statusText.text = "";

        // OnOpen clears the status and password, then the tab last stored in
        // Constants.IndividualLogin is restored.
        OnOpen();
        ShowIndividualLogin(Constants.IndividualLogin);
        
        // Set up button listeners
        currentPlatform.group.button.onClick.AddListener(() => { ShowIndividualLogin(false); });
        currentPlatform.indivudal.button.onClick.AddListener(() => { ShowIndividualLogin(true); });
        
        // Submitting the password field logs in the same way as pressing the login button.
        currentPlatform.password.onSubmit.AddListener(e => { LoginPressed(); });
        currentPlatform.resetPassword.onClick.AddListener(OpenResetPasswordPanel);
        
        currentPlatform.loginButton.onClick.AddListener(() => { LoginPressed(); });
        // Both group buttons rerun the whole connection path instead of a credential login.
        currentPlatform.groupLogin.onClick.AddListener(() => { GroupLoginPressed(); });
        currentPlatform.groupLogin2.onClick.AddListener(() => { GroupLoginPressed(); });

        currentPlatform.password.onFocusSelectAll = true;

        // Selecting either field, or editing the password, clears the previous status or error
        // text.
        currentPlatform.username.onSelect.AddListener(ClearLog);
        currentPlatform.password.onSelect.AddListener(ClearLog);
        currentPlatform.password.onValueChanged.AddListener(ClearLog);
        // The task is not awaited, so Start returns at once while the lock check and connection
        // continue asynchronously.
        StartupDelayAsync();
    }

    void ShowIndividualLogin(bool showIndividual)
    {
        Util.EnableCanvasGroup(currentPlatform.indivudal.target, showIndividual);
        Util.EnableCanvasGroup(currentPlatform.group.target, showIndividual == false);

        currentPlatform.indivudal.selected.color = showIndividual ? selectedColor : nonSelectedColor;
        currentPlatform.group.selected.color = showIndividual == false ? selectedColor : nonSelectedColor;

        currentPlatform.indivudal.selectedBacking.color =
            showIndividual ? selectedBackingColor : nonSelectedBackingColor;
        currentPlatform.group.selectedBacking.color =
            showIndividual == false ? selectedBackingColor : nonSelectedBackingColor;
        // Stored so the next Start reopens the same tab.
        Constants.IndividualLogin = showIndividual;
        Debug.Log("Show individiual " + showIndividual);
    }

    private async Task StartupDelayAsync()
    {
        DisableInteraction(true);
        
        // When locked, only the message cycle is stopped; DisableInteraction(false) is never
        // called on this path, so the form stays blocked with the spinner running.
        if (await RCGate.IsLockedAsync(3000,"status","LOCK"))          // give RC 3 s-ish to load
        {
            Debug.Log("LOCKED");
            StopCoroutine(statusCoroutine);
            currentPlatform.statusText.text = "SYSTEM LOCKED – PLEASE TRY AGAIN LATER";
            realmSunset.gameObject.SetActive(true);   
            return;                  
        }
        Debug.LogError("HERE");
        realmSunset.gameObject.SetActive(false);
        await Task.Delay(100);     // make sure everything initialised
        CreateConnection();
    }

    private void ClearLog(string t)
    {
        currentPlatform.statusText.text = string.Empty;
    }
    private async void CreateConnection()
    {
        ContextTarget.ShowPanel(typeof(LoginPanel), false);
        Debug.Log("unisave?;// "+InspecRealm.instance.EnvironmentUnisave);
        // In the Unisave environment, success goes through LocalRealmCreation, so the next page
        // appears only after remote sync finishes.
        if (InspecRealm.instance.EnvironmentUnisave) {
            DisableInteraction(true);
            if (await InspecRealm.instance.CreateConnection()) {
                StartCoroutine(LocalRealmCreation());
            } 
            else {
                DisableInteraction(false);
                currentPlatform.password.text = "";
            }
        } 
        else if (autoLogin && InspecRealm.instance.SetupAppCheckCurrentUser()) {
            var currentUser = InspecRealm.instance.CurrentUserEmail;
            currentPlatform.password.text = currentPlatform.username.text = currentUser;
            DisableInteraction(true);
            bool connected = await InspecRealm.instance.CreateConnection();
            Debug.Log("Create connection result "+connected);
            if (connected) {
                GotoNextPage(currentUser);
            } else {
                DisableInteraction(false);
                currentPlatform.password.text = "";
            }
        } else {
            // No automatic route applies, so the form is unlocked for manual entry.
            DisableInteraction(false);            
            currentPlatform.password.text = "";
        }
    }
    
    public IEnumerator LocalRealmCreation()
    {
        // Waits briefly, then polls the remote sync flag every half second and moves on once it
        // clears.
        yield return new WaitForSeconds(0.01f);
        while(RealmLocal.remoteSyncInProgress) {
            yield return new WaitForSeconds(0.5f);
        }
        GotoNextPage();
    }
    
    void OpenResetPasswordPanel()
    {
        var i = (ResetPasswordPanel)ContextTarget.ShowPanel(typeof(ResetPasswordPanel), false);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        currentPlatform.statusText.text = currentPlatform.password.text = "";
    }

    #region login button actions
    async void LoginPressed()
    {
        DisableInteraction(true);
        var result = await InspecRealm.instance.Login(currentPlatform.username.text, currentPlatform.password.text);
        // An empty result string means success; anything else is shown as the error, and the form
        // is unlocked.
        if (result.Length == 0)
        {
            // Moves on after a 0.3 s pause.
            StartCoroutine(GotoNextPageWithDelay(currentPlatform.username.text));
        }
        else
        {
            DisableInteraction(false);
            currentPlatform.statusText.text = result;
        }
    }

    async void GroupLoginPressed()
    {
        CreateConnection();
    }

    void DisableInteraction(bool disable)
    {
        Debug.Log("Calling Disable interaction"+disable);
        Util.BlockPanelInteractivity(disable);
        currentPlatform.loginLoader.StartLoader(disable);
        // Any running message cycle is stopped and its text cleared before a new one starts, so
        // calling with true twice leaves a single cycle.
        if (statusCoroutine != null)
        {
            StopCoroutine(statusCoroutine);
            currentPlatform.statusText.text = "";
        }
        if (disable)
        {
            statusCoroutine = StartCoroutine(UpdateStatusText());
        }
    }
    
    private Coroutine statusCoroutine;

    private IEnumerator UpdateStatusText()
    {
        int index = 0;
        while (true)
        {
            currentPlatform.statusText.text = statusBuildMessage[index].ToUpper();
            // With the 13 messages, index runs 0 to 12 and then wraps back to 0.
            index = (index + 1) % statusBuildMessage.Count;
            yield return new WaitForSeconds(5);
        }
    }
    #endregion

    #region functions
    IEnumerator GotoNextPageWithDelay(string emailAddress)
    {
        yield return new WaitForSeconds(0.3f);
        GotoNextPage(emailAddress);
    }
    void GotoNextPage(string emailAddress = "")
    {
        // Ends the busy state first, so the spinner and the input block do not carry over to the
        // next panel.
        DisableInteraction(false);
        currentPlatform.onLoginGoto.Show(true);
        Show(false);
        currentPlatform.password.text = "";
        Debug.Log("!HERE");
        Constants.onLogin.Invoke();
    }
    #endregion

    #region server call status
    void PostCall(string s)
    {
        Debug.Log("Server says "+s);
        serverResponding = true;
    }
    #endregion

    /// <summary>
    /// Widgets for one platform; the panel holds one instance for mobile and one for desktop.
    /// </summary>
    public class LoginElements : PlatformFunctionShare {
        public LoginTypeSelect group;
        public LoginTypeSelect indivudal;
        [SerializeField] public TMP_InputField username;
        [SerializeField] public TMP_InputField password;
        [SerializeField] public TMP_Text statusText;
        [SerializeField] public Button loginButton;
        [SerializeField] public Button resetPassword;
        [SerializeField] public Button groupLogin;
        [SerializeField] public Button groupLogin2;
        [SerializeField] public UIPanel onLoginGoto;
        [SerializeField] public LoginLoader loginLoader;
    }

    [Serializable]
    public class LoginTypeSelect {
        [SerializeField] public Button button;
        [SerializeField] public Image selected;
        [SerializeField] public Image selectedBacking;
        [SerializeField] public CanvasGroup target;
    }
}
