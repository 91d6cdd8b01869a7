// J4 (register an account) and J5 (reset a forgotten password), their e-mails through SendGrid to the
// mail stand-in, and the rules they rest on: the panels' password checks and the reset token's check.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ContextOptions;

public class AccountTests : SceneTest
{
    /// <summary>
    /// The mail endpoint this test instance owns; Mails() reads the JSON bodies it writes into
    /// OutboxDir, one mail per file.
    /// </summary>
    readonly MailEndpoint mail;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh endpoint and outbox;
    /// INSPEC_MAIL_HOST is set here, before any test body calls StartToSearch.
    /// </summary>
    public AccountTests()
    {
        mail = MailEndpoint.Start(Path.Combine(dataDir, "outbox"));
        Environment.SetEnvironmentVariable("INSPEC_MAIL_HOST", mail.Url);
    }

    public override void Dispose()
    {
        mail.Stop();
        base.Dispose();
    }

    [Fact]
    public void RegisterAnAccountSendsTheWelcomeMailAndOpensTheSearchPanel()
    {
        StartToSearch();
        // Cy is registered straight through InspecRealm first, so the checks below also show that
        // Ann's sign-up leaves an earlier account in place; an empty result from Register means
        // success.
        Assert.Equal("", Wait(InspecRealm.instance.Register("Cy", "Fox", "cy@example.com", "cyfox1234"))); // logged in, then out
        Toolbar(ContextOption.LogOut);
        Toolbar(ContextOption.CreateAccount);
        var create = ContextTarget.GetPanel<CreateAccountPanel>();
        Assert.True(create.Showing);
        var f = create.desktop;
        f.firstName.text = "Ann";
        f.lastName.text = "Lee";
        f.email.text = "Ann@Example.com";
        f.password.text = f.confirmPassword.text = "secret12";
        f.registerButton.onClick.Invoke();

        // Waits for the switch to the search panel and expects the outbox to hold exactly one
        // mail, Ann's welcome, even though Cy was registered earlier.
        Assert.True(Until(() => ContextTarget.GetPanel<SearchPanel>().Showing && Mails().Length == 1));
        Assert.False(create.Showing);
        Assert.Equal("Ann Lee", User("ann@example.com").fullName);
        Assert.NotNull(User("cy@example.com"));
        // The stored JSON has the SendGrid v3 send body's shape: personalizations[0] carries the
        // recipient list and the template's dynamic data.
        var m = Mails()[0]["personalizations"][0];
        Assert.Equal("Ann@Example.com", (string)m["to"][0]["email"]);
        Assert.Equal("Ann", (string)m["dynamic_template_data"]["firstName"]);
        Assert.True(LogsIn("ann@example.com", "secret12"));
    }

    /// <summary>
    /// Each row breaks one rule: passwords that differ, a six-character password and an empty first
    /// name; the last column is the status text expected.
    /// </summary>
    [Theory]
    [InlineData("Ann", "secret12", "secret13", "Password inputs do not match")]
    [InlineData("Ann", "secret", "secret", "Password length needs to be greater than 7 characters.")]
    [InlineData("", "secret12", "secret12", "Failure: All Fields Required!")]
    public void RegisterShowsWhyItRefusesAndRegistersNothing(string firstName, string password, string confirm, string message)
    {
        StartToSearch();
        Toolbar(ContextOption.LogOut);
        Toolbar(ContextOption.CreateAccount);
        var f = ContextTarget.GetPanel<CreateAccountPanel>().desktop;
        f.firstName.text = firstName;
        f.lastName.text = "Lee";
        f.email.text = "ann@example.com";
        f.password.text = password;
        f.confirmPassword.text = confirm;
        f.registerButton.onClick.Invoke();
        // A fixed run of frames rather than Until, since the checks below assert an absence and
        // there is no condition to wait for.
        EngineLoop.RunFrames(10);

        Assert.Equal(message, f.statusText.text);
        Assert.True(ContextTarget.GetPanel<CreateAccountPanel>().Showing);
        // No user is stored, the typed password logs nobody in and no mail is written, so the
        // refusal comes before any registration or mail.
        Assert.Null(User("ann@example.com"));
        Assert.False(LogsIn("ann@example.com", password));
        Assert.Empty(Mails());
    }

    [Fact]
    public void SignUpByEmailCopiesTheAddressAndPasswordIntoTheLogInFields()
    {
        StartToSearch();
        Toolbar(ContextOption.LogOut);
        var login = ContextTarget.GetPanel<LoginPanel>();
        var signup = ContextTarget.GetPanel<EmailSignupPanel>();
        // The log-in panel's signUp child button opens the e-mail sign-up panel.
        login.desktop.baseObject.Find("signUp").GetComponent<Button>().onClick.Invoke();
        Assert.True(signup.Showing);
        // Fills the sign-up panel's input fields, found by child name under the panel's transform.
        void Type(string field, string text) => signup.transform.Find(field).GetComponent<TMP_InputField>().text = text;
        Type("firstName", "Bob");
        Type("lastName", "Ray");
        Type("email", "bob@example.com");
        Type("password", "hunter22");
        Type("confirmPassword", "hunter22");
        signup.registerButton.onClick.Invoke();

        // The log-in fields are checked as soon as this status appears, before the sign-up panel
        // closes.
        Assert.True(Until(() => signup.statusText.text == "Registration successful!"));
        Assert.Equal("bob@example.com", login.desktop.username.text);
        Assert.Equal("hunter22", login.desktop.password.text);
        Assert.True(Until(() => !signup.Showing)); // the log-in panel reopens, which clears its password field
        Assert.Equal("bob@example.com", login.desktop.username.text);
        Assert.Equal("Bob Ray", User("bob@example.com").fullName);
        Assert.True(LogsIn("bob@example.com", "hunter22"));
    }

    [Fact]
    public void ResetAForgottenPasswordWithTheMailedToken()
    {
        StartToSearch();
        // Ann's account is made directly through InspecRealm; the reset flow then starts from the
        // log-in panel's reset link.
        Assert.Equal("", Wait(InspecRealm.instance.Register("Ann", "Lee", "ann@example.com", "secret12")));
        Toolbar(ContextOption.LogOut);
        var login = ContextTarget.GetPanel<LoginPanel>();
        login.desktop.resetPassword.onClick.Invoke();
        var reset = ContextTarget.GetPanel<ResetPasswordPanel>();
        Assert.True(reset.Showing);
        var f = reset.desktop;
        f.emailAddress.text = "ann@example.com";
        // The reset panel's buttons are clicked through OnPointerClick with no event data, unlike
        // the Button onClick used elsewhere.
        f.resetPasswordButton.OnPointerClick(null);

        Assert.True(Until(() => Mails().Length == 1));
        var m = Mails()[0]["personalizations"][0];
        Assert.Equal("ann@example.com", (string)m["to"][0]["email"]);
        // The mail's resetLink field carries the bare token, the same string stored on the user.
        var token = (string)m["dynamic_template_data"]["resetLink"];
        Assert.Equal(token, User("ann@example.com").ResetToken);
        // The expiry must lie within six minutes before now plus 24 hours: the upper bound is
        // taken after the token was set, and the 0.1 hour margin covers the time the test took
        // since.
        Assert.InRange(User("ann@example.com").ResetTokenExpiration.Value, DateTimeOffset.UtcNow.AddHours(23.9), DateTimeOffset.UtcNow.AddHours(24));

        // A wrong token is refused with the new password, by the reset function, and goes back to its entry.
        f.tokenInput.text = token == "AAAAAA" ? "BBBBBB" : "AAAAAA";
        // The line above picks a value that cannot equal the mailed token, swapping to BBBBBB when
        // the token happens to be AAAAAA.
        f.continueWithToken.OnPointerClick(null);
        f.newPaswordSet.text = f.newPasswordSetConfirm.text = "newpass1";
        f.setNewPassword.onClick.Invoke();
        Assert.True(Until(() => f.pleaseCheckToken.alpha == 1));
        // Reset-password step hidden, token entry shown again.
        Assert.Equal((0f, 1f), (f.panelResetPassword.alpha, f.panelSendToken.alpha));
        f.tokenInput.text = token;
        f.continueWithToken.OnPointerClick(null);
        Assert.Equal(1, f.panelResetPassword.alpha);

        // Both fields hold "short", five characters, so the length rule fires; the next attempt
        // fixes only the first field, leaving the confirmation at "short" to trip the match rule.
        f.newPaswordSet.text = f.newPasswordSetConfirm.text = "short";
        f.setNewPassword.onClick.Invoke();
        Assert.Equal("PLEASE USE A PASSWORD 7 OR MORE CHARACTERS LONG", f.createNewPasswordLabel.text);
        f.newPaswordSet.text = "newpass1";
        f.setNewPassword.onClick.Invoke();
        Assert.Equal("PASSWORDS NEED TO MATCH", f.createNewPasswordLabel.text);
        f.newPasswordSetConfirm.text = "newpass1";
        f.setNewPassword.onClick.Invoke();

        // After the reset the panel closes and the log-in panel opens with the address filled in;
        // the old password stops working and the new one logs in through the panel.
        Assert.True(Until(() => !reset.Showing && login.Showing));
        Assert.Equal("ann@example.com", login.desktop.username.text);
        Assert.False(LogsIn("ann@example.com", "secret12"));
        login.desktop.password.text = "newpass1";
        login.desktop.loginButton.onClick.Invoke();
        Assert.True(Until(() => ContextTarget.GetPanel<SearchPanel>().Showing));
    }

    [Fact]
    public void ResetIsRefusedForAWrongOrExpiredTokenAndNoTokenGoesToAnUnknownAddress()
    {
        StartToSearch();
        Assert.Equal("", Wait(InspecRealm.instance.Register("Ann", "Lee", "ann@example.com", "secret12")));
        var realm = InspecRealm.instance;

        // An unknown address is refused: Item1 is false.
        Assert.False(Wait(realm.SetResetTokenAsync("nobody@example.com")).Item1);
        var (sent, handedBack) = Wait(realm.SetResetTokenAsync("ann@example.com"));
        Assert.Equal((true, ""), (sent, handedBack)); // the token goes by mail alone
        Assert.True(Until(() => Mails().Length == 1));
        var token = (string)Mails()[0]["personalizations"][0]["dynamic_template_data"]["resetLink"];
        Assert.False(Wait(realm.ResetPassword(token == "AAAAAA" ? "BBBBBB" : "AAAAAA", "ann@example.com", "newpass1")));
        // Moves the stored expiry a minute into the past inside a write transaction, so the
        // correct token is refused next for being expired.
        realm.CurrentRealm.Write(() => User("ann@example.com").ResetTokenExpiration = DateTimeOffset.UtcNow.AddMinutes(-1));
        Assert.False(Wait(realm.ResetPassword(token, "ann@example.com", "newpass1")));

        // Neither refusal changed the password.
        Assert.True(LogsIn("ann@example.com", "secret12"));
        Assert.False(LogsIn("ann@example.com", "newpass1"));
    }

    /// <summary>
    /// Outbox files are sorted by name so index 0 doesn't depend on the file system's listing
    /// order.
    /// </summary>
    JObject[] Mails() => Directory.GetFiles(mail.OutboxDir, "*.json").OrderBy(f => f).Select(f => JObject.Parse(File.ReadAllText(f))).ToArray();

    /// <summary>
    /// First user whose stored address equals email; null when none, which the refusal tests
    /// assert.
    /// </summary>
    static UserObject User(string email) => InspecRealm.instance.CurrentRealm.All<UserObject>().FirstOrDefault(u => u.email == email);

    /// <summary>
    /// Login's result counts as success only when it is empty.
    /// </summary>
    static bool LogsIn(string email, string password) => Wait(InspecRealm.instance.Login(email, password)) == "";

    /// <summary>
    /// Result is read only after Until has seen the task complete, so Result never blocks here.
    /// </summary>
    static T Wait<T>(Task<T> task)
    {
        Assert.True(Until(() => task.IsCompleted));
        return task.Result;
    }
}
