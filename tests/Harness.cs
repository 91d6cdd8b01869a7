// Each test gets its own data folder and a fresh engine, with the scenes the host registers.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "inspec-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("INSPEC_DATA_DIR", dataDir);
        EngineLoop.Reset();
        Scenes.Register();
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
