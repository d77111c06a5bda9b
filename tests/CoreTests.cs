/*
 * Checks core engine behaviour one piece per test: a file-backed save profile through save, load
 * and delete; game variables turned into save blobs and rebuilt from them; DataHelper reading
 * large numbers and JSON nulls; a SoftSerializableObject round trip; a graph whose stored node
 * list survives failed loading; the coroutine host; and global variable lookup. Async answers are
 * awaited with a ManualResetEventSlim or by stepping the engine, so each assertion runs only after
 * its callback has fired.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;
using VelveZo.Core;
using VelveZo.Core.Graphs;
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

        // Before anything is saved, the load reports failure and hands back null. Because loaded
        // starts non-null, the Null assertion also proves the callback ran.
        profile.LoadAsync(onLoad);
        // Wait returns false after 5000 ms with no signal, so a callback that never fires fails
        // the test instead of hanging it.
        Assert.True(done.Wait(5000));
        Assert.False(success);
        Assert.Null(loaded);

        // The event must be reset before each later call. Otherwise the next Wait returns at once
        // on the previous signal and the asserts read stale values.
        done.Reset();
        profile.SaveAsync(new SaveData { containerName = "chapter three" }, ok => { success = ok; done.Set(); });
        Assert.True(done.Wait(5000));
        Assert.True(success);
        // The name "gamesave" becomes a .nts file in a save folder under the engine's data path.
        // Its text records the full type name in a __type field.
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
        // Writes the bank's serialized _saveKey directly, before any entries are added.
        JsonUtility.FromJsonOverwrite("{\"_saveKey\":\"chapter1\"}", bank);
        var met = ScriptableObject.CreateInstance<BooleanGameVariable>();
        var count = ScriptableObject.CreateInstance<IntegerGameVariable>();
        count.SetDefault(5);
        bank.Add(new GameVariableEntry { variable = met });
        bank.Add(new GameVariableEntry { variable = count });
        // An entry whose variable is unassigned is passed over.
        bank.Add(new GameVariableEntry());
        // Ids are read back from the bank, not set here. The blank entry still takes index 2, so
        // the variable added later sits at index 3.
        string metId = bank.GetEntryAt(0).id, countId = bank.GetEntryAt(1).id;

        var variables = new GameVariableStateManager();
        // A fresh manager answers with defaults: false for the boolean and 5 from SetDefault.
        Assert.False(variables.GetState(bank, metId));
        Assert.Equal(5, variables.GetNumber(bank, countId));
        variables.SetState(bank, metId, true);
        variables.SetNumber(bank, countId, 8);
        // The reloaded manager is built only from these blobs, so true and 8 below must come from
        // them rather than from the bank.
        var blobs = variables.ToSaveData();

        // A variable added after the save starts from its default.
        var added = ScriptableObject.CreateInstance<IntegerGameVariable>();
        added.SetDefault(7);
        bank.Add(new GameVariableEntry { variable = added });

        var reloaded = new GameVariableStateManager(blobs);
        Assert.True(reloaded.GetState(bank, metId));
        Assert.Equal(8, reloaded.GetNumber(bank, countId));
        Assert.Equal(7, reloaded.GetNumber(bank, bank.GetEntryAt(3).id));
    }

    [Fact]
    public void DataHelperReadsLongNumbersAndJsonNulls()
    {
        // 5000000000 is outside int range, yet it must still read as a float. The null "gone" key
        // acts as absent for every getter, returning the fallback or an empty result.
        var data = new DataHelper("{\"played\":5000000000,\"gone\":null}");
        Assert.Equal(5000000000f, data.GetFloat("played", -1f));
        Assert.Equal(2f, data.GetFloat("gone", 2f));
        Assert.Equal(3, data.GetValue<int>("gone", 3));
        Assert.False(data.HasKeyOfType<string>("gone"));
        Assert.False(data.HasList("gone"));
        Assert.False(data.HasSubData("gone"));
        Assert.Empty(data.GetList("gone"));
        Assert.Empty(data.GetSubData("gone"));
        Assert.Empty(data.GetSubDataHelper("gone").data);
    }

    public class Saved : SoftSerializableObject
    {
        public int count;
        public float speed;
        public string title;
        public Saved next;
    }

    [Fact]
    public void SoftSerializedFieldsComeBackFromTheirJson()
    {
        // Serialize stores the type name as typeof(Saved) prints it, which is the exact text the
        // next line searches for.
        string json = new Saved { count = 3, speed = 1.5f, title = "Ana" }.Serialize(null);
        // The test's type lives outside the game's assembly, so its stored name is qualified here.
        var loaded = SoftSerializableObject.Deserialize<Saved>(json.Replace("\"" + typeof(Saved) + "\"", "\"" + typeof(Saved).AssemblyQualifiedName + "\""), null);
        Assert.Equal((3, 1.5f, "Ana"), (loaded.count, loaded.speed, loaded.title));
        // The unassigned reference comes back as null, not as an empty object.
        Assert.Null(loaded.next);
    }

    [Fact]
    public void AGraphThatDidNotLoadKeepsItsStoredNodesWhenSaved()
    {
        var graph = ScriptableObject.CreateInstance<SerializableGraph>();
        var first = ScriptableObject.CreateInstance<GraphNode>();
        var twin = ScriptableObject.CreateInstance<GraphNode>();
        // Node references are written as instance ids, the form JsonUtility uses for object
        // references. The same substring is then looked for in the graph's own output.
        string nodes = "\"_sGrphObjs\":[{\"instanceID\":" + first.GetInstanceID() + "},{\"instanceID\":" + twin.GetInstanceID() + "}]";
        JsonUtility.FromJsonOverwrite("{" + nodes + "}", graph);
        Assert.Contains(nodes, JsonUtility.ToJson(graph));

        // Both nodes carry the same id, so the graph cannot fill its table.
        foreach (var node in new[] { first, twin })
            JsonUtility.FromJsonOverwrite("{\"_grph\":{\"instanceID\":" + graph.GetInstanceID() + "},\"_id\":4}", node);
        Assert.Contains(nodes, JsonUtility.ToJson(graph));
    }

    [Fact]
    public void CoroutineHostCallsBackAfterGameTimeAndStopsTaggedRoutines()
    {
        bool called = false;
        // With a 0.3 s wait, the callback has not fired after 0.2 s of game time but has fired
        // after 0.4 s.
        AsyncHelper.StartCoroutine(new WaitForSeconds(0.3f), () => called = true);
        Engine.Run(0.2f);
        Assert.False(called);
        Engine.Run(0.2f);
        Assert.True(called);

        int tagged = 0, untagged = 0;
        AsyncHelper.StartCoroutine(Count(() => tagged++), "game");
        AsyncHelper.StartCoroutine(Count(() => untagged++));
        // Each routine ticks once per frame. After the "game" tag is stopped, tagged stays fixed
        // while untagged gains exactly one per frame, 3 over three steps.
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
        // Only Error-level messages are kept, so a lookup of an unknown name must log at that
        // level to be seen.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error) logged += text; };

        GlobalVariableManager.main.SetInt("coins", 3);
        Assert.Equal(3, GlobalVariableManager.main.GetInt("coins"));
        // An unknown name reads as 0 and logs an error, rather than throwing.
        Assert.Equal(0, GlobalVariableManager.main.GetInt("missing"));
        Assert.Contains("Error getting value of variable 'missing'", logged);
    }

    static IEnumerator Count(Action tick)
    {
        // Yields null each frame and never ends on its own, so only stopping the coroutine halts
        // the ticks.
        while (true) { tick(); yield return null; }
    }
}
