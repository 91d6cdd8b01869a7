using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void SplashFadesTheLogoThenLoadsMainAfterTwoSeconds()
    {
        bool mainLoaded = false;
        // The callback only records that the main scene was asked for, without loading it.
        SceneManager.RegisterScene("main", () => mainLoaded = true);
        SceneManager.LoadScene("splash");
        EngineLoop.RunFrames(2);
        var logo = Object.FindObjectOfType<Starter>().GetComponentsInChildren<Image>().First(i => i.name == "logoIn");
        // Two frames in, the logo has only just started to fade in.
        Assert.True(logo.color.a < 0.05f);
        EngineLoop.RunUntil(() => Time.time >= 1.9f);
        Assert.False(mainLoaded);
        // At 1.9 s the main scene has not been asked for yet, and the logo is still partway
        // through its fade.
        Assert.InRange(logo.color.a, 0.3f, 0.5f);
        EngineLoop.RunUntil(() => mainLoaded, 30);
        // The main scene loads close to the two-second mark.
        Assert.InRange(Time.time, 1.95f, 2.3f);
    }

    [Fact]
    public void StartOpensTheLocalRealmSyncsAndShowsTheSearchPanel()
    {
        SceneManager.LoadScene("splash");
        StartToSearchFrom(splash: true);
        // The local realm exists as a database file on disk.
        Assert.True(System.IO.File.Exists(InspecRealm.instance.CurrentRealm.Config.DatabasePath));
        // The start has to wait for the remote sync to finish before the search panel is shown.
        Assert.False(RealmLocal.remoteSyncInProgress);
        Assert.False(ContextTarget.GetPanel<LoginPanel>().Showing);
    }

    [Fact]
    public void ARemoteLockStopsTheStartAtTheLogInPanel()
    {
        var config = System.IO.Path.Combine(dataDir, "remote-config.json");
        System.IO.Directory.CreateDirectory(dataDir);
        // The status "LOCK" in the remote config is what locks the start.
        System.IO.File.WriteAllText(config, "{\"status\": \"LOCK\"}");
        System.Environment.SetEnvironmentVariable("INSPEC_REMOTE_CONFIG", config);
        try
        {
            SceneManager.LoadScene("main");
            Assert.True(Until(() => Object.FindObjectOfType<LoginPanel>()?.desktop.statusText.text.Contains("SYSTEM LOCKED") == true));
            var status = Object.FindObjectOfType<LoginPanel>().desktop.statusText;
            var person = new HostScreen();
            person.Run("click groupLogin");
            person.Run("click loginButton");
            // The lock holds past the status rotation's 5 s: no click gets through and its text stays.
            Assert.False(Until(() => ContextTarget.GetPanel<SearchPanel>().Showing || !status.text.Contains("SYSTEM LOCKED"), 6));
            // No realm is opened while locked.
            Assert.Null(InspecRealm.instance.CurrentRealm);
        }
        finally { System.Environment.SetEnvironmentVariable("INSPEC_REMOTE_CONFIG", null); }
    }

    [Fact]
    public void LogInWithEmailAndPasswordAndRefuseAWrongOne()
    {
        StartToSearch();
        var app = Realms.Sync.App.Create(new Realms.Sync.AppConfiguration("uni-prod"));
        app.EmailPasswordAuth.RegisterUserAsync("ann@example.com", "secret1").Wait();
        Toolbar(ContextOptions.ContextOption.LogOut);
        var login = ContextTarget.GetPanel<LoginPanel>();
        Assert.True(login.Showing);

        login.desktop.username.text = "ann@example.com";
        login.desktop.password.text = "wrong";
        // Invoking onClick directly skips the button's interactable check.
        login.desktop.loginButton.onClick.Invoke();
        // A wrong password leaves the log-in panel open and shows an error.
        Assert.True(Until(() => login.desktop.statusText.text == "Error logging in"));
        Assert.True(login.Showing);

        login.desktop.password.text = "secret1";
        login.desktop.loginButton.onClick.Invoke();
        Assert.True(Until(() => ContextTarget.GetPanel<SearchPanel>().Showing));
        Assert.False(login.Showing);
    }

    [Fact]
    public void GroupLogInAfterLogOutReturnsToTheSearchPanel()
    {
        StartToSearch();
        Toolbar(ContextOptions.ContextOption.LogOut);
        var login = ContextTarget.GetPanel<LoginPanel>();
        Assert.True(login.Showing && !ContextTarget.GetPanel<SearchPanel>().Showing);
        login.desktop.groupLogin.onClick.Invoke();
        Assert.True(Until(() => ContextTarget.GetPanel<SearchPanel>().Showing));
    }
}
