using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine is static and single-threaded: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine with an empty scene and its own save folder.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "ralrania-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Engine.Reset();
        Engine.PersistentDataPath = dataPath;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
