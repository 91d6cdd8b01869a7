/*
 * Drives a two-step password reset: the user requests a token by email, then enters the token and
 * a new password. Every read and write goes through currentPlatform, which picks the mobile or
 * desktop element set. Start wires the email field and the set-password button once. Each OnOpen
 * calls ResetForEntry to clear the fields and rewire the token listeners, then shows the
 * send-token step. On success the credentials are copied into the main login fields and the panel
 * closes; on refusal the user goes back to token entry.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using System;
public class ResetPasswordPanel : UIPanel
{
    public ResetPasswordElements mobile;
    public ResetPasswordElements desktop;

    /// <summary>
    /// Resolved on every access, so all handlers act on one element set, chosen by
    /// Constants.mobileBuild.
    /// </summary>
    public ResetPasswordElements currentPlatform => Constants.mobileBuild?mobile:desktop;
    void Try()
    {
        desktop.Match(desktop, mobile);
    }
    
    // The token is checked by the reset function with the new password, never here.
    bool tokenMatches => currentPlatform.tokenInput.text.Length > 0;
    [System.Serializable]
    public class ResetPasswordElements : PlatformFunctionShare
    {
        [SerializeField] public CanvasGroup continueWithTokenCanvas, panelSendToken, panelResetPassword;
        [SerializeField] public TMP_InputField emailAddress, tokenInput, newPaswordSet, newPasswordSetConfirm;
        [SerializeField] public Button resetPasswordButton, continueWithToken;
       [SerializeField] public Button setNewPassword;
        [SerializeField] public TMP_Text onResetSend, pleaseCheckToken, emailAddressConfirm, createNewPasswordLabel;
        /// <summary>
        /// These are the main login fields, filled in after a successful reset.
        /// </summary>
        [SerializeField] public TMP_InputField mainLogin, mainPassword;
    }
    public override void Start()
    {
        base.Start();
        // Only the current platform's email field is wired, and only once, because ResetForEntry
        // does not remove this listener.
        currentPlatform.emailAddress.onValueChanged.AddListener((string e)=>{EmailAddressUpdated(e);});
        currentPlatform.setNewPassword.onClick.AddListener(SetNewPassword);
        mobile.SetActive();
        desktop.SetActive();
    
        
    }
    void EmailAddressUpdated(string e)
    {
        // An empty email keeps the send button disabled.
        currentPlatform.resetPasswordButton.interactable = e.Length > 0;

    }
    void ResetForEntry()
    {
        Util.EnableCanvasGroup(currentPlatform.continueWithTokenCanvas,false);
        // The chained assignment blanks all five texts, including the previous sent-email message.
        currentPlatform.emailAddress.text = currentPlatform.tokenInput.text = currentPlatform.newPaswordSet.text = currentPlatform.newPasswordSetConfirm.text = currentPlatform.onResetSend.text = "";
        // Listeners are removed before being re-added because ResetForEntry runs on every open;
        // without this, each reopen would stack another handler and one click would fire several
        // times.
        currentPlatform.resetPasswordButton.onClick.RemoveAllListeners();
        currentPlatform.continueWithToken.onClick.RemoveAllListeners();
        currentPlatform.tokenInput.onValueChanged.RemoveAllListeners();
        currentPlatform.resetPasswordButton.interactable = false;
        currentPlatform.resetPasswordButton.onClick.AddListener(ResetPassword);
        currentPlatform.continueWithToken.onClick.AddListener(PassToken);
        currentPlatform.pleaseCheckToken.alpha = 0;
        currentPlatform.continueWithToken.interactable = false;
        currentPlatform.tokenInput.onValueChanged.AddListener((string e)=>{OnTokenUpdated(e);});
    }
    public override void OnOpen()
    {
        base.OnOpen();
        ResetForEntry();
        Util.EnableCanvasGroup(currentPlatform.panelSendToken,true);
        Util.EnableCanvasGroup(currentPlatform.panelResetPassword,false);
    }
    async void ResetPassword()
    {
        // The message and the token entry appear before the request is awaited, so they show even
        // if the send fails.
        currentPlatform.onResetSend.text = "An email has been sent to "+ currentPlatform.emailAddress.text + " with a reset token. Please enter this token below.";
        Util.EnableCanvasGroup(currentPlatform.continueWithTokenCanvas,true);
        // Disabled to block repeated sends; typing in the email field enables it again.
        currentPlatform.resetPasswordButton.interactable = false;
        var test = await InspecRealm.instance.SetResetTokenAsync(currentPlatform.emailAddress.text);
        // Only Item1 of the returned result is logged; nothing else reads it.
        Debug.Log(test.Item1.ToString());
    }
    void PassToken()
    {
        // tokenMatches only requires a non-empty token, so any text moves on to the password step.
        if(tokenMatches)
        {
            Util.EnableCanvasGroup(currentPlatform.panelSendToken,false);
            Util.EnableCanvasGroup(currentPlatform.panelResetPassword,true);
            currentPlatform.emailAddressConfirm.text = currentPlatform.emailAddress.text;
        } 
        else
        {
            currentPlatform.pleaseCheckToken.alpha=1;
        }
    }
    async void SetNewPassword()
    {
        // Fewer than six characters is rejected; for example, a five-character password stops here
        // with the label message.
        if(currentPlatform.newPaswordSet.text.Length<6)
        {
            currentPlatform.createNewPasswordLabel.text ="Please use a password 7 or more characters long".ToUpper(); 
            return;
        }
        // The comparison is exact, so case or spacing differences count as a mismatch.
        if(currentPlatform.newPaswordSet.text != currentPlatform.newPasswordSetConfirm.text)
        {
            currentPlatform.createNewPasswordLabel.text ="Passwords need to match".ToUpper();
            return;
        }
       var result = await 
       InspecRealm.instance.ResetPassword(currentPlatform.tokenInput.text,currentPlatform.emailAddress.text, currentPlatform.newPaswordSet.text);
       Debug.Log("Outcome of reset password--  "+currentPlatform.emailAddress.text+" "+result.ToString());
       if(result)
       {
        currentPlatform.createNewPasswordLabel.text = 
        "New Password Created.";

        currentPlatform.mainLogin.text = currentPlatform.emailAddress.text;
        currentPlatform.mainPassword.text = currentPlatform.newPaswordSet.text;
        // ClosePanel comes after the copy so that the login fields are already filled.
        ClosePanel();
       } else
       {
        currentPlatform.createNewPasswordLabel.text = 
        "SOMETHING HAS GONE WRONG, THIS ERROR HAS BEEN REPORTED.";
        // The token is first checked here, so a refused one goes back to its entry to be checked.
        Util.EnableCanvasGroup(currentPlatform.panelSendToken,true);
        Util.EnableCanvasGroup(currentPlatform.panelResetPassword,false);
        // This shows the check-token prompt on the restored token step.
        currentPlatform.pleaseCheckToken.alpha = 1;
       }
    }
    void OnTokenUpdated(string s)
    {
        // Editing the token hides the earlier prompt; Continue is usable only while the text is
        // non-empty.
        currentPlatform.pleaseCheckToken.alpha = 0;
        currentPlatform.continueWithToken.interactable = s.Length>0;
    }
}
