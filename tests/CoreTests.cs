using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;
using VelveZo.Core;
using VelveZo.Save;
using VelveZo.Variables;
using Xunit;

public class CoreTests : EngineTest
{
    [Fact]
    public void ProfileIsSavedLoadedBackAndDeleted()
    {
        var profile = new FileSystemSaveAsyncInterface("gamesave");
        var done = new ManualResetEventSlim();
        bool success = true;
        SaveData loaded = new SaveData();
        LoadCallback<SaveData> onLoad = (ok, data) => { success = ok; loaded = data; done.Set(); };

        profile.LoadAsync(onLoad);
        Assert.True(done.Wait(5000));
        Assert.False(success);
        Assert.Null(loaded);

        done.Reset();
        profile.SaveAsync(new SaveData { containerName = "chapter three" }, ok => { success = ok; done.Set(); });
        Assert.True(done.Wait(5000));
        Assert.True(success);
        string file = Path.Combine(dataPath, "save", "gamesave.nts");
        Assert.Contains("\"__type\":\"VelveZo.Save.SaveData\"", File.ReadAllText(file));

        done.Reset();
        profile.LoadAsync(onLoad);
        Assert.True(done.Wait(5000));
        Assert.True(success);
        Assert.Equal("chapter three", loaded.containerName);

        done.Reset();
        profile.DeleteAsync(ok => { success = ok; done.Set(); });
        Assert.True(done.Wait(5000));
        Assert.False(File.Exists(file));
    }

    [Fact]
    public void StoryVariablesSurviveTheirSaveBlobs()
    {
        var bank = ScriptableObject.CreateInstance<GameVariableBank>();
        JsonUtility.FromJsonOverwrite("{\"_saveKey\":\"chapter1\"}", bank);
        var met = ScriptableObject.CreateInstance<BooleanGameVariable>();
        var count = ScriptableObject.CreateInstance<IntegerGameVariable>();
        count.SetDefault(5);
        bank.Add(new GameVariableEntry { variable = met });
        bank.Add(new GameVariableEntry { variable = count });
        string metId = bank.GetEntryAt(0).id, countId = bank.GetEntryAt(1).id;

        var variables = new GameVariableStateManager();
        Assert.False(variables.GetState(bank, metId));
        Assert.Equal(5, variables.GetNumber(bank, countId));
        variables.SetState(bank, metId, true);
        variables.SetNumber(bank, countId, 8);
        var blobs = variables.ToSaveData();

        // A variable added after the save starts from its default.
        var added = ScriptableObject.CreateInstance<IntegerGameVariable>();
        added.SetDefault(7);
        bank.Add(new GameVariableEntry { variable = added });

        var reloaded = new GameVariableStateManager(blobs);
        Assert.True(reloaded.GetState(bank, metId));
        Assert.Equal(8, reloaded.GetNumber(bank, countId));
        Assert.Equal(7, reloaded.GetNumber(bank, bank.GetEntryAt(2).id));
    }

    [Fact]
    public void CoroutineHostCallsBackAfterGameTimeAndStopsTaggedRoutines()
    {
        bool called = false;
        AsyncHelper.StartCoroutine(new WaitForSeconds(0.3f), () => called = true);
        Engine.Run(0.2f);
        Assert.False(called);
        Engine.Run(0.2f);
        Assert.True(called);

        int tagged = 0, untagged = 0;
        AsyncHelper.StartCoroutine(Count(() => tagged++), "game");
        AsyncHelper.StartCoroutine(Count(() => untagged++));
        Engine.Step(3);
        AsyncHelper.StopCoroutinesWithTag("game");
        int stoppedAt = tagged, runningAt = untagged;
        Engine.Step(3);
        Assert.Equal(stoppedAt, tagged);
        Assert.Equal(runningAt + 3, untagged);
    }

    [Fact]
    public void GlobalVariablesAreSetAndReadAndAnUnknownNameLogs()
    {
        string logged = "";
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error) logged += text; };

        GlobalVariableManager.main.SetInt("coins", 3);
        Assert.Equal(3, GlobalVariableManager.main.GetInt("coins"));
        Assert.Equal(0, GlobalVariableManager.main.GetInt("missing"));
        Assert.Contains("Error getting value of variable 'missing'", logged);
    }

    static IEnumerator Count(Action tick)
    {
        while (true) { tick(); yield return null; }
    }
}
