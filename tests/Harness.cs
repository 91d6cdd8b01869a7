// Each test gets its own data folder and a fresh engine, with the scenes the host registers.
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "inspec-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("INSPEC_DATA_DIR", dataDir);
        EngineLoop.Reset();
        Realms.Realm.ResetStandInStateForTests();
        Unisave.Broadcasting.BroadcastHub.Reset();
        Scenes.Register();
    }

    /// <summary>Runs frames until the condition holds; real time passes too, for the code's Task.Delay waits.</summary>
    protected static bool Until(Func<bool> condition, double seconds = 20)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end) return false;
            EngineLoop.Frame();
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>J1 as far as the search panel: the main scene starts, connects and opens the next page.</summary>
    protected void StartToSearch() => StartToSearchFrom(splash: false);

    protected void StartToSearchFrom(bool splash)
    {
        if (!splash) SceneManager.LoadScene("main");
        Assert.True(Until(() => ContextTarget.instance != null && ContextTarget.GetPanel<SearchPanel>().Showing), "the search panel never opened");
        EngineLoop.RunFrames(10);
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
