// Main scene data for registering an account and resetting a forgotten password (J4, J5): the log-in panel
// offers the toolbar's CreateAccount item (Navigation maps it to the create-account panel) and a sign-up button
// for the e-mail sign-up panel, the panels' two platform control sets point their "main page" fields at the
// log-in fields, and the sign-in service gets its password reset function (on the real service's server):
// the token must be the one stored on the user and not expired.
using System.Linq;
using Realms.Sync;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ContextOptions;

public static partial class Scenes
{
    static partial void Accounts()
    {
        EmailPasswordClient.ResetFunction = (email, password, args) =>
            InspecRealm.instance.CurrentRealm?.All<UserObject>().FirstOrDefault(u => u.email == email)?.IsResetTokenValid(args.FirstOrDefault() as string) == true;

        var login = Get<LoginPanel>();
        var create = Get<CreateAccountPanel>();
        var signup = Get<EmailSignupPanel>();
        var reset = Get<ResetPasswordPanel>();
        (login.contextOptions ??= new()).AddRange(Options(ContextOption.CreateAccount));

        foreach (var mobile in new[] { false, true })
        {
            var main = mobile ? login.mobile : login.desktop;
            Button(main.baseObject, "signUp", "Sign up with e-mail").onClick.AddListener(() => signup.Show(true));

            var set = Child<RectTransform>(create, mobile ? "mobile" : "desktop");
            var c = Holder(new CreateAccountPanel.CreateAccountElements
            {
                baseObject = set, mobile = mobile, mainPageEmail = main.username, mainPagePassword = main.password,
                registerButton = Button(set, "registerButton", "Register"),
            }, set);
            if (mobile) create.mobile = c; else create.desktop = c;

            set = Child<RectTransform>(reset, mobile ? "mobile" : "desktop");
            var send = Child<CanvasGroup>(set, "panelSendToken");
            var email = Child<TMP_InputField>(send, "emailAddress");
            var sendButton = Button(send, "resetPasswordButton", "Send reset token");
            var withToken = Child<CanvasGroup>(send, "continueWithTokenCanvas");
            var newPassword = Child<CanvasGroup>(set, "panelResetPassword");
            var r = new ResetPasswordPanel.ResetPasswordElements
            {
                baseObject = set, mobile = mobile, mainLogin = main.username, mainPassword = main.password,
                panelSendToken = send, emailAddress = email, resetPasswordButton = sendButton, continueWithTokenCanvas = withToken,
                onResetSend = Text(withToken, "onResetSend"), tokenInput = Child<TMP_InputField>(withToken, "tokenInput"),
                continueWithToken = Button(withToken, "continueWithToken", "Continue"),
                pleaseCheckToken = Text(withToken, "pleaseCheckToken", "Please check the token"),
                panelResetPassword = newPassword, emailAddressConfirm = Text(newPassword, "emailAddressConfirm"),
                createNewPasswordLabel = Text(newPassword, "createNewPasswordLabel", "CREATE A NEW PASSWORD"),
                newPaswordSet = Child<TMP_InputField>(newPassword, "newPaswordSet"),
                newPasswordSetConfirm = Child<TMP_InputField>(newPassword, "newPasswordSetConfirm"),
                setNewPassword = Button(newPassword, "setNewPassword", "Set new password"),
            };
            if (mobile) reset.mobile = r; else reset.desktop = r;
        }

        foreach (var name in new[] { "firstName", "lastName", "email", "password", "confirmPassword" })
            Set(signup, name, Child<TMP_InputField>(signup, name));
        Set(signup, "mainPageEmail", login.desktop.username);
        Set(signup, "mainPagePassword", login.desktop.password);
        signup.registerButton = Button(signup, "registerButton", "Register");
        signup.mainPageLoginButton = login.desktop.loginButton;
        signup.statusText = Text(signup, "statusText");
    }
}
