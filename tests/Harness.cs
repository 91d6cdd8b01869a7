// Each test gets its own data folder and a fresh engine, with the scenes the host registers.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        Environment.SetEnvironmentVariable("INSPEC_PING_HOST", "127.0.0.1"); // as the host sets it: no network
        EngineLoop.Reset();
        ResetProgramStatics();
        Realms.Realm.ResetStandInStateForTests();
        Unisave.Broadcasting.BroadcastHub.Reset();
        Scenes.Register();
    }

    // One process runs every test: the program's static events still hold the handlers of the previous
    // test's destroyed objects, its static position is where that test left it, and its edit ledger
    // remembers that test's records.
    static void ResetProgramStatics()
    {
        foreach (var f in typeof(SystemState).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                     .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsLiteral && !f.IsInitOnly && f.GetValue(null) is Delegate d)
                f.SetValue(null, Delegate.Combine(d.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object o) || o != null).ToArray()));
        SystemStateDerived.currentPosition = SystemState.Position.Open;
        SystemState.selectedAssetID = MongoDB.Bson.ObjectId.Empty;
        Constants.scriptablePersistantDataPath = null; // Constants.Awake reloads the path asset only when null
        var ledger = typeof(SystemState).Assembly.GetType("Ledger"); // which records were edited when, by the engine's clock that starts again
        ((System.Collections.IDictionary)ledger.GetField("_map", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        ledger.GetField("_nextSweep", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
    }

    /// <summary>Runs frames until the condition holds, about 60 a real second as the player runs, so the code's
    /// real-time waits (Task.Delay) and its frame-time waits keep their proportion on any machine.</summary>
    protected static bool Until(Func<bool> condition, double seconds = 20)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end) return false;
            EngineLoop.Frame();
            Thread.Sleep(16);
        }
        return true;
    }

    /// <summary>Runs frames until the start's first sync has stamped its time (10 s after it), from when local edits go out.</summary>
    protected static void WaitForFirstSync() =>
        Assert.True(EngineLoop.RunUntil(() => InspecRealm.instance.CurrentRealm.Find<RealmLocalObject>(0).LastSyncTimeInUTC != DateTimeOffset.MinValue, 700));

    /// <summary>Clicks a toolbar option, which must be showing, and lets the frames after the click run.</summary>
    protected static void Toolbar(ContextOptions.ContextOption option, int frames = 5)
    {
        var item = Constants.instance.contextOptions.ContextsOptionsByBase[option];
        Assert.True(item.gameObject.activeInHierarchy, option + " is not on the toolbar");
        item.GetComponent<ContextButton>().button.onClick.Invoke();
        EngineLoop.RunFrames(frames);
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
