using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine is static and single-threaded: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine with an empty scene, its own save folder, and the asset bundles
/// read from the folder shipped beside the tests.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "ralrania-tests", Guid.NewGuid().ToString("N"));
    readonly string _s3Root = Environment.GetEnvironmentVariable("S3_ROOT_URL");

    protected EngineTest()
    {
        Engine.Reset();
        Engine.PersistentDataPath = dataPath;
        Engine.DebugBuild = false;
        Environment.SetEnvironmentVariable("S3_ROOT_URL", new Uri(Path.Combine(AppContext.BaseDirectory, "AssetBundles") + "/").AbsoluteUri);
        ConnectionError.Reset();
    }

    // The reset ends the play session (objects get their OnDestroy); the bundle initializer's static
    // reload handlers are the game's statics that outlive it.
    public virtual void Dispose()
    {
        Engine.Reset();
        RalraniaGameReloader.OnHardReload -= AssetBundleInitializer.Initialize;
        RalraniaGameReloader.OnSoftReload -= AssetBundleInitializer.Initialize;
        Environment.SetEnvironmentVariable("S3_ROOT_URL", _s3Root);
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
