/*
 * Tests of the scripting, draft, progression and trigger systems. Each asset is built the way the
 * engine loads it: its serialized fields are written as JSON into a fresh ScriptableObject or
 * component with JsonUtility.FromJsonOverwrite, so the asset's own deserialization wires it up.
 * The helpers compose that JSON from the bottom up: P, Slot and Cmd make command parameters, Ports
 * and Graph make node graphs, E, Pack and Draft make conversations, and Bank and Globals make
 * variable assets. A test then runs what it built and moves time on with Engine.Run or
 * Engine.Step. It checks the captured log messages, the lines a RecordingShot received, or
 * variable and progression state. Stage must run before anything that plays a line, because it
 * begins the game instance and shows the shot that receives the lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using VelveZo.Core.GameInstancing;
using VelveZo.Core.Graphs;
using VelveZo.JalriRix;
using VelveZo.NightDraft;
using VelveZo.Progression;
using VelveZo.Triggers;
using VelveZo.Variables;
using Xunit;

public class ScriptingTests : EngineTest
{
    /// <summary>
    /// Every message sent to the Unity log during a test, in arrival order. Count and the order
    /// assertions read it, and some tests add their own entries so they interleave with DebugLog
    /// output.
    /// </summary>
    readonly List<string> log = new List<string>();

    public ScriptingTests()
    {
        // Only the message text is kept; the stack trace and log type are dropped. Because the
        // handler is added in the constructor, output from the very first command of a test is
        // captured.
        Application.logMessageReceived += (text, stack, type) => log.Add(text);
    }

    public override void Dispose()
    {
        // The shot exists only in tests that staged one or made one by hand, hence the null check
        // before deactivating it.
        if (shot != null) shot.gameObject.SetActive(false);
        base.Dispose();
    }

    // The current shot of the story screen: it records the lines it is given and picks an option
    // of each choice as the player would.
    class RecordingShot : RalraniaShot
    {
        /// <summary>
        /// Each played line as "character:text", in play order. Choice option texts never appear
        /// here, only lines.
        /// </summary>
        public readonly List<string> lines = new List<string>();
        /// <summary>
        /// Time.time at the start of each line, parallel to lines, so a test can measure the gap a
        /// wait node makes between two lines.
        /// </summary>
        public readonly List<float> at = new List<float>();
        /// <summary>
        /// Decides when a line counts as finished. The default completes at once, and tests replace
        /// it to log the line or to delay completion.
        /// </summary>
        public Action<DialogueLine, Action> read = (line, done) => done();
        /// <summary>
        /// Returns the index of the option to pick. The default always picks the first option.
        /// </summary>
        public Func<DialogueChoice, int> choose = c => 0;

        public override void PlayLine(DialogueLine line, Action onComplete)
        {
            // Recorded before read runs, so the entry and its time mark the start of the line, not
            // its end.
            lines.Add(line.character + ":" + line.text);
            at.Add(Time.time);
            read(line, onComplete);
        }

        /// <summary>
        /// The option is selected inside the call, so a choice resolves synchronously, in the same
        /// step as the draft reaches it.
        /// </summary>
        public override void InitiateChoice(DialogueChoiceInstance choice) { choice.Select(choose(choice.choice)); }
    }

    /// <summary>
    /// The last shot shown, whether by Stage or by hand; Dispose hides it.
    /// </summary>
    RecordingShot shot;

    // A game started in the open scene, showing a shot.
    RecordingShot Stage()
    {
        // Begins a new game instance in debug mode with this argument as given. The shot is then
        // created and shown with a cut, so it is current before any line is played.
        new RalraniaGameInstance("612781639").DebugBegin();
        shot = new GameObject("shot").AddComponent<RecordingShot>();
        RalraniaGameInstance.current.ShowShot(shot, RalraniaShotTransitionType.Cut);
        return shot;
    }

    // ---- Assets built the way they load: serialized fields as JSON, then their OnAfterDeserialize.

    static string Ref(UnityEngine.Object o) => "{\"instanceID\":" + o.GetInstanceID() + "}";
    /// <summary>
    /// Backslashes are escaped before quotes. In the reverse order, the backslash added for each
    /// quote would be doubled. Example: a"b becomes "a\"b", which lets one JSON document be nested
    /// as a string value.
    /// </summary>
    static string Str(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

    // A saved command parameter: {"nm":..,"val":..} ("value" for a bool, "itg" for a scene slot).
    static string P(string nm, object val) =>
        val is bool b ? "{\"nm\":\"" + nm + "\",\"value\":" + (b ? "true" : "false") + "}"
        : val is string s ? "{\"nm\":\"" + nm + "\",\"val\":" + Str(s) + "}"
        : "{\"nm\":\"" + nm + "\",\"val\":" + Convert.ToString(val, CultureInfo.InvariantCulture) + "}";
    /// <summary>
    /// A parameter bound to a scene-context slot by its tag. Slot("bank", "b") gives
    /// {"nm":"bank","itg":"b"}, resolved against the context given to RunWithContext or the
    /// player's objectContext.
    /// </summary>
    static string Slot(string nm, string tag) => "{\"nm\":\"" + nm + "\",\"itg\":\"" + tag + "\"}";
    /// <summary>
    /// Each parameter's JSON is passed through Str, so _serPrms is an array of JSON strings, not of
    /// objects. _wait is always true for commands built here.
    /// </summary>
    static string Cmd(string name, params string[] prms) =>
        "\"_cmd\":{\"_cmdNm\":\"" + name + "\",\"_wait\":true,\"_serPrms\":[" + string.Join(",", prms.Select(Str)) + "]}";

    // links: "Next>2.Last Next>3.Last" = port Next of this node to port Last of node 2 and node 3.
    static string Ports(string links)
    {
        // Null links count as empty. Each link such as "Next>2.Last" splits into the key "Next"
        // and the pair ["2","Last"], and grouping keeps a port's connections in the order written.
        var byPort = (links ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('>'))
            .GroupBy(l => l[0], l => l[1].Split('.'));
        // "Next>2.Last Next>3.Last" becomes
        // {"_p":[{"nam":"Next","con":[{"pid":2,"pn":"Last"},{"pid":3,"pn":"Last"}]}]}. The pid is
        // written unquoted, so it must be a number, and empty links give {"_p":[]}.
        return "{\"_p\":[" + string.Join(",", byPort.Select(g => "{\"nam\":\"" + g.Key + "\",\"con\":["
            + string.Join(",", g.Select(t => "{\"pid\":" + t[0] + ",\"pn\":\"" + t[1] + "\"}")) + "]}")) + "]}";
    }

    // The graph first (its node list and entry), then each node; the last node's
    // OnAfterDeserialize fills the graph's table and wires every port.
    static T Graph<T>(params (int id, GraphNode node, string links, string fields)[] nodes) where T : SerializableGraph
    {
        var graph = ScriptableObject.CreateInstance<T>();
        // The name is the type name plus the node count, so the progression test's chapter and
        // scene maps get the distinct names ProgressionMap3 and ProgressionMap2 only because their
        // node counts differ; saved progress blobs are looked up by this name.
        graph.name = typeof(T).Name + nodes.Length;
        // The first tuple's id becomes the entry, so every caller lists its entry node first. The
        // node list is written before any node, so it is complete when the nodes deserialize.
        JsonUtility.FromJsonOverwrite("{\"_sGrphObjs\":[" + string.Join(",", nodes.Select(n => Ref(n.node))) + "],\"_entryID\":" + nodes[0].id + "}", graph);
        // Nodes are filled in the order given, each with a back-reference to the graph, its id and
        // its ports as an escaped string. The extra fields are appended verbatim, so they must be
        // bare JSON members such as "\"_arithmeticType\":1".
        foreach (var n in nodes)
            JsonUtility.FromJsonOverwrite("{\"_grph\":" + Ref(graph) + ",\"_id\":" + n.id + ",\"_portsJSON\":" + Str(Ports(n.links))
                + (string.IsNullOrEmpty(n.fields) ? "" : "," + n.fields) + "}", n.node);
        return graph;
    }

    /// <summary>
    /// Makes an empty node of type T; its fields are only written later, when Graph consumes the
    /// tuple.
    /// </summary>
    static (int, GraphNode, string, string) N<T>(int id, string links, string fields = null) where T : GraphNode =>
        (id, ScriptableObject.CreateInstance<T>(), links, fields);
    /// <summary>
    /// A command node whose only extra field is the _cmd member built by Cmd.
    /// </summary>
    static (int, GraphNode, string, string) C(int id, string links, string cmd) => N<ScriptCommandNodeContent>(id, links, cmd);

    /// <summary>
    /// Finds a command node's parameter by node id; the cast throws InvalidCastException if that
    /// node is not a command node. Tests set .value on the result to change the input of a later
    /// run.
    /// </summary>
    static Parameter Prm(SerializableGraph g, int id, string name) => ((ScriptCommandNodeContent)g.GetNode(id)).command.GetParameter(name);

    /// <summary>
    /// Counts exact matches only, so a message must equal the whole log text.
    /// </summary>
    int Count(string line) => log.Count(l => l == line);

    // ---- Jobs

    [Fact]
    public void ScriptRunsFromItsEntry()
    {
        // Entry -> DebugLog("a") and, in parallel, Wait(2 - 1 s) -> If(Flag) -> "yes" / "no".
        var script = Graph<JalriRix>(
            N<EntryNodeContent>(1, "Next>2.Last Next>3.Last"),
            C(2, "", Cmd("DebugLog", P("Message", "a"))),
            C(3, "Next>6.Last Param_time>4.Return", Cmd("Wait", P("time", 9f))),
            N<ArithmeticNodeContent>(4, "LeftInput>5.Return RightInput>9.Return", "\"_arithmeticType\":1"),
            C(5, "", Cmd("Integer", P("value", 2))),
            N<IfNodeContent>(6, "Input>10.Return NextIfTrue>7.Last NextIfFalse>8.Last"),
            C(7, "", Cmd("DebugLog", P("Message", "yes"))),
            C(8, "", Cmd("DebugLog", P("Message", "no"))),
            C(9, "", Cmd("Integer", P("value", 1))),
            C(10, "", Cmd("Flag", P("value", true))));
        // Raised once for each finished run, whether the run ended by itself or was stopped.
        int completed = 0;
        script.onComplete += () => completed++;

        // Run goes synchronously as far as it can: "a" is logged at once, while the Wait branch
        // keeps the script busy.
        script.Run();
        Assert.Equal(1, Count("a"));
        Assert.True(script.isBusy);
        // The Wait takes its time from node 4 through Param_time, not its stored 9; the node gives
        // 1 from 2 and 1. So nothing has happened at 0.9 s, and "yes" follows by 1.1 s.
        Engine.Run(0.9f);
        Assert.Equal(0, Count("yes"));
        Engine.Run(0.2f);
        Assert.Equal(1, Count("yes"));
        Assert.Equal(0, Count("no"));
        Assert.False(script.isBusy);
        Assert.Equal(1, completed);

        // With the Flag now false, the same graph's If takes NextIfFalse on the rerun. Being a
        // second run, it raises completed to 2.
        Prm(script, 10, "value").value = false;
        script.Run();
        Engine.Run(1.1f);
        Assert.Equal(1, Count("no"));
        Assert.Equal(2, completed);
    }

    // A scene context as a component or asset serializes it: slot id -> object.
    static string Context(params (string id, UnityEngine.Object obj)[] slots) =>
        "{\"_contexts\":[" + string.Join(",", slots.Select(sl => "{\"obj\":" + Ref(sl.obj) + ",\"_id\":\"" + sl.id + "\"}")) + "]}";

    /// <summary>
    /// Builds a standalone SceneContext from the same slot JSON a component would hold.
    /// </summary>
    static SceneContext Ctx(params (string id, UnityEngine.Object obj)[] slots) => JsonUtility.FromJson<SceneContext>(Context(slots));

    [Fact]
    public void SceneObjectsReachTheirCommandsThroughThePlayersSlots()
    {
        var door = new GameObject("door");
        var script = Graph<JalriRix>(N<EntryNodeContent>(1, "Next>2.Last"), C(2, "", Cmd("ActivateObject", Slot("obj", "obj_1"), P("active", false))));
        // Collects the slot tags used by the graph's commands; the one ActivateObject slot becomes
        // index 0 with id obj_1.
        script.UpdateObjectSlots();
        Assert.Equal("obj_1", script.GetObjectSlot(0).id);

        JalriRixPlayer player = null;
        // The player's serialized fields are its script, an input receiver and an objectContext
        // that maps obj_1 to the door.
        Engine.Build(() =>
        {
            player = new GameObject("player").AddComponent<JalriRixPlayer>();
            JsonUtility.FromJsonOverwrite("{\"script\":" + Ref(script) + ",\"In\":" + Ref(ScriptableObject.CreateInstance<MessageReceiver>())
                + ",\"objectContext\":" + Context(("obj_1", door)) + "}", player);
        });
        // The player runs the script with its own context, so the command reaches the door and
        // deactivates it.
        player.Run();
        Assert.False(door.activeSelf);

        door.SetActive(true);
        // Run without a context leaves the slot unresolved: the door stays active and the command
        // logs its null-object message.
        script.Run();
        Assert.True(door.activeSelf);
        Assert.Contains("Object in ActivateObject was null!", log);
    }

    [Fact]
    public void ScriptCommandsChangeAndReadGameAndGlobalVariables()
    {
        // A plain game instance is begun so GameInstance.current holds the bank variables read
        // back below.
        new GameInstance().Begin();
        var (bank, met, count) = Bank("ch1");
        Globals(P("visits", 1), P("mood", "calm"));
        var script = Graph<JalriRix>(
            N<EntryNodeContent>(1, "Next>2.Last"),
            C(2, "Next>3.Last", Cmd("SetFlag", Slot("bank", "b"), Slot("variable", "met"), P("value", true))),
            C(3, "Next>5.Last Param_value>4.Return", Cmd("SetInteger", Slot("bank", "b"), Slot("variable", "count"))),
            C(4, "", Cmd("Integer", P("value", 7))),
            N<IfNodeContent>(5, "Input>6.Return NextIfTrue>7.Last"),
            C(6, "", Cmd("GetFlag", Slot("bank", "b"), Slot("variable", "met"))),
            C(7, "Next>8.Last", Cmd("IncrementInteger", P("key", "visits"), P("increment", 2))),
            N<IfNodeContent>(8, "Input>9.Return NextIfTrue>10.Last"),
            C(9, "", Cmd("GetStringEqual", P("key", "mood"), P("comparison", "calm"))),
            C(10, "", Cmd("SetString", P("key", "mood"), P("value", "glad"))));

        // Trace: SetFlag sets met true, and SetInteger takes 7 from node 4 through Param_value.
        // GetFlag then yields true, so IncrementInteger raises visits from 1 to 3. GetStringEqual
        // finds mood equal to "calm", so SetString writes "glad".
        script.RunWithContext(Ctx(("b", bank), ("met", met), ("count", count)));

        // Bank values are keyed by entry id, so the id is looked up from the variable name first.
        Assert.True(GameInstance.current.variables.GetState(bank, bank.GetEntryByName("met").id));
        Assert.Equal(7, GameInstance.current.variables.GetNumber(bank, bank.GetEntryByName("count").id));
        Assert.Equal(3, GlobalVariableManager.main.GetInt("visits"));
        Assert.Equal("glad", GlobalVariableManager.main.GetString("mood"));
    }

    // A variable bank asset with a flag "met" and a number "count" (default 5).
    static (GameVariableBank, BooleanGameVariable, IntegerGameVariable) Bank(string saveKey)
    {
        // Bank entry ids are the save key followed by the variable name: Bank("ch1") gives
        // "ch1met" and "ch1count", the ids that drafts name in Var.
        var met = ScriptableObject.CreateInstance<BooleanGameVariable>();
        met.name = "met";
        var count = ScriptableObject.CreateInstance<IntegerGameVariable>();
        count.name = "count";
        // Starts count at 5; the conversation test expects 7 after its set node with amount 2.
        JsonUtility.FromJsonOverwrite("{\"_default\":5}", count);
        var bank = ScriptableObject.CreateInstance<GameVariableBank>();
        JsonUtility.FromJsonOverwrite("{\"_saveKey\":\"" + saveKey + "\",\"_entries\":[{\"_id\":\"" + saveKey + "met\",\"variable\":" + Ref(met)
            + "},{\"_id\":\"" + saveKey + "count\",\"variable\":" + Ref(count) + "}]}", bank);
        return (bank, met, count);
    }

    // The global variable asset in Resources, with these saved defaults; its runtime copy is made anew.
    static void Globals(params string[] defaults)
    {
        // Inserts a "typ" member before "nm": String if the value is a quoted "val", Boolean if
        // the member is "value", otherwise Integer. P("visits", 1) becomes
        // {"typ":"VelveZo.JalriRix.IntegerParameter","nm":"visits","val":1}.
        var typed = defaults.Select(d => d.Replace("\"nm\"", "\"typ\":\"VelveZo.JalriRix." + (d.Contains("\"val\":\"") ? "String" : d.Contains("\"value\"") ? "Boolean" : "Integer") + "Parameter\",\"nm\""));
        var asset = ScriptableObject.CreateInstance<GlobalVariableManager>();
        // Each typed default is escaped by Str, so _serializedDefaults holds JSON strings.
        JsonUtility.FromJsonOverwrite("{\"_serializedDefaults\":[" + string.Join(",", typed.Select(Str)) + "]}", asset);
        // The asset is registered at the Resources path it is loaded from.
        Engine.RegisterResource("SingletonAssets/GlobalVariableManager", asset);
        // Both fields are private statics reached by reflection. If either were renamed, GetField
        // would return null and SetValue would throw a NullReferenceException.
        foreach (var f in new[] { "_main", "_runtimeMain" })
            typeof(GlobalVariableManager).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    // Entry -> Wait(1) -> "after", and in parallel Entry -> "start".
    JalriRix WaitThenLog() => Graph<JalriRix>(
        N<EntryNodeContent>(1, "Next>2.Last Next>4.Last"),
        C(2, "Next>3.Last", Cmd("Wait", P("time", 1f))),
        C(3, "", Cmd("DebugLog", P("Message", "after"))),
        C(4, "", Cmd("DebugLog", P("Message", "start"))));

    [Fact]
    public void StopEndsARunAndItsBranchesNeverFollow()
    {
        // Each call builds a fresh graph, so the tests that use it share no run state.
        var script = WaitThenLog();
        int completed = 0;
        script.onComplete += () => completed++;

        script.Run();
        Engine.Run(0.5f);
        // Stop(false) ends the run at once: completion is raised right away, and the pending Wait
        // branch never logs "after".
        script.Stop(false);
        Assert.Equal(1, completed);
        Assert.False(script.isBusy);
        Engine.Run(1f);
        Assert.Equal(0, Count("after"));

        script.Run();
        Engine.Run(0.5f);
        // Stop(true) only starts cancelling. Completion comes later, within the next second of
        // engine time, still without "after".
        script.Stop(true);
        Assert.True(script.isCancelling);
        Assert.Equal(1, completed);
        Engine.Run(1f);
        Assert.Equal(2, completed);
        Assert.Equal(0, Count("after"));

        // Stopping an idle script completes no run.
        script.Stop(false);
        Assert.Equal(2, completed);
    }

    [Fact]
    public void ASecondRunWhileBusyLeavesTheFirstRunAlone()
    {
        var script = WaitThenLog();
        int completed = 0;
        script.onComplete += () => completed++;

        script.Run();
        Engine.Run(0.5f);
        // The test expects this second Run, made while the first is waiting, to be ignored: one
        // "start", one "after" and one completion.
        script.Run();
        Engine.Run(1.5f);
        Assert.Equal(1, Count("start"));
        Assert.Equal(1, Count("after"));
        Assert.Equal(1, completed);
    }

    // Command arguments with no setting in the editor: an enum without default, an array, a string defaulting to null.
    static void CommandArgs(AvatarTarget part, int[] counts, string note = null) { }

    [Fact]
    public void CommandParametersAreMadeFromTheirArgumentsAndSurviveASaveAndReload()
    {
        // Turns each argument of CommandArgs into a Parameter by reflection, the way command
        // parameters are made from their method's arguments.
        var args = typeof(ScriptingTests).GetMethod(nameof(CommandArgs), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetParameters().Select(a => Parameter.CreateParameterFromParameterInfo(a)).ToArray();
        // An enum argument with no default saves its first member, Root, as its string value.
        Assert.Equal("Root", new VelveZo.Core.DataHelper(args[0].ToData().ToJSON()).GetValue<string>("sVal"));
        // An int[] argument becomes a list parameter whose raw value type is List<int>.
        Assert.Equal(typeof(List<int>), args[1].rawValueType);
        Assert.Null(args[2].value);

        // An engine enum: saved and reloaded; saved by its name only, or with a name that no longer parses.
        var script = Graph<JalriRix>(N<EntryNodeContent>(1, "Next>2.Last"), C(2, "", Cmd("MatchAnimation")),
            C(3, "", Cmd("MatchAnimation", "{\"nm\":\"bodyPart\",\"typ\":\"UnityEngine.AvatarTarget\",\"sVal\":\"LeftHand\",\"iVal\":4}")),
            C(4, "", Cmd("MatchAnimation", "{\"nm\":\"bodyPart\",\"typ\":\"" + typeof(AvatarTarget).AssemblyQualifiedName + "\",\"sVal\":\"Hips\",\"iVal\":5}")));
        // Node 2's MatchAnimation has no saved parameters, so its bodyPart comes from the
        // command's argument.
        var command = ((ScriptCommandNodeContent)script.GetNode(2)).command;
        Prm(script, 2, "bodyPart").value = AvatarTarget.Body;
        // Round-trips the command through JsonUtility into itself, as a save and reload would, and
        // Body must survive it.
        JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(command), command);
        Assert.Equal(AvatarTarget.Body, ((EnumParameter)Prm(script, 2, "bodyPart")).enumValue);
        // Node 3's type name carries no assembly, yet the name LeftHand still loads.
        Assert.Equal(AvatarTarget.LeftHand, ((EnumParameter)Prm(script, 3, "bodyPart")).enumValue);
        // "Hips" is not an AvatarTarget name, so the saved integer 5 decides and gives RightHand.
        Assert.Equal(AvatarTarget.RightHand, ((EnumParameter)Prm(script, 4, "bodyPart")).enumValue);

        // A list of engine vectors.
        var list = new ListParameter("spots");
        list.Initialize(typeof(Vector3));
        var reloaded = new ListParameter("spots");
        // The list is reloaded from its own saved data into a new parameter of the same name.
        reloaded.LoadFromData(new VelveZo.Core.DataHelper(list.ToData().ToJSON()));
        // The test expects the reloaded Vector3 list to report a height of 40.
        Assert.Equal(40, reloaded.height);

        // A global variable of a type this version does not know is saved as it was loaded.
        Globals(P("visits", 1));
        // A global of a type the manager does not have: the test expects the saved state to hold
        // exactly this string again.
        string later = "{\"nm\":\"later\",\"typ\":\"VelveZo.JalriRix.LaterParameter\",\"val\":3}";
        GlobalVariableManager.main.LoadStateFromJSON(MiniJSON.Json.Serialize(new List<string> { later }));
        Assert.Contains(later, (List<object>)MiniJSON.Json.Deserialize(GlobalVariableManager.main.SaveStateToJSON()));
        // Registers a global asset with no defaults, so no values from this test remain in it.
        Globals();
    }

    [Fact]
    public void PauseHoldsTheBranchesAndResumeRunsThemOnce()
    {
        // A soft pause lets a running command go on: Resume does not start it a second time.
        var inner = Graph<JalriRix>(N<EntryNodeContent>(1, "Next>2.Last"), C(2, "Next>3.Last", Cmd("DebugLog", P("Message", "inner"))), C(3, "", Cmd("Wait", P("time", 1f))));
        // RunScriptAndWait runs the inner script found through slot s and goes on only when that
        // script ends.
        var outer = Graph<JalriRix>(N<EntryNodeContent>(1, "Next>2.Last"), C(2, "Next>3.Last", Cmd("RunScriptAndWait", Slot("script", "s"))), C(3, "", Cmd("DebugLog", P("Message", "after"))));
        outer.RunWithContext(Ctx(("s", inner)));
        Engine.Run(0.2f);
        // At 0.2 s the inner script has logged and sits in its one-second Wait. The soft pause
        // lets that Wait go on, so after Resume, "inner" and "after" each appear only once.
        outer.Pause(true);
        Engine.Run(0.2f);
        outer.Resume();
        Engine.Run(2f);
        Assert.Equal(1, Count("inner"));
        Assert.Equal(1, Count("after"));

        // A hard pause stops the command; Resume starts it again from its beginning.
        var script = WaitThenLog();
        int completed = 0;
        script.onComplete += () => completed++;
        script.Run();
        Engine.Run(0.5f);
        // The hard pause comes at 0.5 s into the Wait. The single "after" counted next is the one
        // from the outer script above.
        script.Pause(false);
        Engine.Run(1f);
        Assert.Equal(1, Count("after"));
        // Resume restarts the Wait from zero: no new "after" at 0.9 s, one at 1.1 s, and still
        // only one completion.
        script.Resume();
        Engine.Run(0.9f);
        Assert.Equal(1, Count("after"));
        Engine.Run(0.2f);
        Assert.Equal(2, Count("after"));
        Assert.Equal(1, completed);
    }

    // ---- Drafts: entries as NightDraft saves them, {"__type":..,"__data":{..}}, children as typed strings too.

    static string E<T>(int id, string fields = "", params string[] children) where T : NightDraftObject =>
        "{\"__type\":\"" + typeof(T).FullName + "\",\"__data\":{\"_id\":" + id + (fields == "" ? "" : "," + fields)
        + (children.Length > 0 ? ",\"_serializedChildren\":[" + string.Join(",", children.Select(Str)) + "]" : "") + "}}";
    /// <summary>
    /// A reference naming a variable and its bank entry id, such as Var("met", "ch1met"), matching
    /// the ids Bank makes.
    /// </summary>
    static string Var(string text, string id) => "\"variableReference\":{\"text\":\"" + text + "\",\"variableID\":\"" + id + "\"}";

    /// <summary>
    /// Each entry is "id|character|text", split on '|'. Nothing is escaped, so ids and texts must
    /// contain no '|' or quote.
    /// </summary>
    static DialoguePackage Pack(params string[] lines)
    {
        var pack = ScriptableObject.CreateInstance<DialoguePackage>();
        JsonUtility.FromJsonOverwrite("{\"_lines\":[" + string.Join(",", lines.Select(l => l.Split('|')).Select(l =>
            "{\"_lineID\":\"" + l[0] + "\",\"character\":\"" + l[1] + "\",\"text\":\"" + l[2] + "\"}")) + "]}", pack);
        return pack;
    }

    /// <summary>
    /// Writes the bank, an empty dependency list and the package, then each entry as an escaped
    /// JSON string, in the order given.
    /// </summary>
    static NightDraft Draft(string name, DialoguePackage pack, GameVariableBank bank, params string[] entries)
    {
        var draft = ScriptableObject.CreateInstance<NightDraft>();
        draft.name = name;
        JsonUtility.FromJsonOverwrite("{\"_variableBank\":" + Ref(bank) + ",\"_variableBankDependencies\":[],\"_dialogPack\":" + Ref(pack)
            + ",\"_serializedScriptObjects\":[" + string.Join(",", entries.Select(Str)) + "]}", draft);
        return draft;
    }

    /// <summary>
    /// Trace: L1 plays, then choice 102 offers O1 and O2; option O1 remembers met. Count goes from
    /// 5 to 7 and the draft waits 0.5 s. Met is true, so L3 plays and GoTo jumps to tag end,
    /// skipping endpoint "never" and ending at "next".
    /// </summary>
    NightDraft Conversation(GameVariableBank bank) => Draft("meeting", Pack("L1|ana|Hello", "L2|ana|Pity", "L3|ana|Glad", "L4|ana|Odd", "O1|ben|Sure", "O2|ben|No"), bank,
        E<NightDraftLine>(101, "\"lineID\":\"L1\""),
        E<NightDraftChoice>(102, "\"description\":\"greet\"",
            E<NightDraftChoiceOption>(103, "\"choiceTextID\":\"O1\"", E<NightDraftRemember>(104, Var("met", "ch1met"))),
            E<NightDraftChoiceOption>(105, "\"choiceTextID\":\"O2\"", E<NightDraftLine>(106, "\"lineID\":\"L2\""))),
        E<NightDraftSetValue>(107, "\"setType\":1,\"setAmount\":2," + Var("count", "ch1count")),
        E<NightDraftWait>(108, "\"waitTime\":0.5"),
        E<NightDraftIf>(109, "",
            E<NightDraftIfElse>(110, Var("met", "ch1met"), E<NightDraftLine>(111, "\"lineID\":\"L3\""), E<NightDraftGoTo>(112, "\"tag\":\"end\"")),
            E<NightDraftIfElse>(113, "", E<NightDraftLine>(114, "\"lineID\":\"L4\""))),
        E<NightDraftEndpoint>(115, "\"name\":\"never\""),
        E<NightDraftTag>(116, "\"tag\":\"end\""),
        E<NightDraftEndpoint>(117, "\"name\":\"next\""));

    [Fact]
    public void ConversationPlaysItsLinesChoicesAndBranches()
    {
        var (bank, met, count) = Bank("ch1");
        var draft = Conversation(bank);
        var shot = Stage();
        DialogueChoice offered = null;
        // Keeps the choice that was offered and picks option 0, "Sure".
        shot.choose = c => { offered = c; return 0; };
        string ended = null;

        // The draft is played on its own. The callback receives the name of the endpoint it ended
        // on.
        new RalraniaNightDraftPlayer(draft, null, e => ended = e).Run();
        Engine.Run(2f);

        // Only Hello and Glad are lines: L2 belongs to the unpicked option, L4 to the false
        // branch, and option texts are not lines.
        Assert.Equal(new[] { "ana:Hello", "ana:Glad" }, shot.lines);
        Assert.Equal(new[] { "Sure", "No" }, offered.options.Select(o => o.text));
        Assert.Equal(102, RalraniaNightDraftPlayer.latestNightDraftChoice);
        Assert.Equal(103, RalraniaNightDraftPlayer.latestNightDraftChoiceOptionSelected);
        Assert.True(GameInstance.current.variables.GetState(bank, "ch1met"));
        Assert.Equal(7, GameInstance.current.variables.GetNumber(bank, "ch1count"));
        // The wait node lies between the two lines, so they start at least its 0.5 s apart.
        Assert.True(shot.at[1] - shot.at[0] >= 0.5f);
        Assert.Equal("next", ended);
    }

    [Fact]
    public void ADraftPrintsItsLinesAndOneWithoutABankOrPackageStillRuns()
    {
        var (bank, _, _) = Bank("ch7");
        // The set node names the count variable by its ch7 entry id; the export string lists each
        // line by its id and text.
        var draft = Draft("cabin", Pack("L1|ana|Still"), bank, E<NightDraftSetValue>(701, "\"setAmount\":2," + Var("count", "ch7count")), E<NightDraftLine>(702, "\"lineID\":\"L1\""));
        Assert.Contains("[L1] : \"Still\"", draft.BuildExportString());

        // Setting the bank reference to instance 0 leaves the draft with no bank.
        JsonUtility.FromJsonOverwrite("{\"_variableBank\":{\"instanceID\":0}}", draft);
        var remember = new NightDraftRemember(draft, "met");
        remember.OnEnter();
        // With no bank, entering a remember node leaves its cached variable null rather than
        // failing.
        Assert.Null(remember.variableReference.cachedVariable);
        var shot = Stage();
        // The whole draft still plays without its bank: the line is shown and no node reports an
        // error.
        new RalraniaNightDraftPlayer(draft, null, e => { }).Run();
        Engine.Run(0.5f);
        Assert.Equal(new[] { "ana:Still" }, shot.lines);
        Assert.DoesNotContain(log, l => l.StartsWith("Error running NightDraft node"));

        // Clears the draft's package as well.
        JsonUtility.FromJsonOverwrite("{\"_dialogPack\":{\"instanceID\":0}}", draft);
        var line = new NightDraftLine(draft, "L9");
        line.RecacheOrCreateLine();
        // With no package, the draft's dialogPack still returns a package, and it holds the line
        // just created for L9.
        Assert.Same(line.line, draft.dialogPack[line.line.lineID]);
    }

    [Fact]
    public void DirectorCommandsRunBeforeTheirNodeAndAResumeReplaysTheEssentialOnes()
    {
        var (bank, _, _) = Bank("ch2");
        var draft = Draft("scene", Pack("L1|ana|Hello", "L2|ana|Pity", "L3|ana|Glad", "L4|ana|Odd", "O1|ben|Sure"), bank,
            E<NightDraftLine>(201, "\"lineID\":\"L1\""),
            E<NightDraftLine>(202, "\"lineID\":\"L2\""),
            E<NightDraftChoice>(203, "", E<NightDraftChoiceOption>(207, "\"choiceTextID\":\"O1\"",
                E<NightDraftLine>(204, "\"lineID\":\"L3\""), E<NightDraftLine>(205, "\"lineID\":\"L4\""))),
            E<NightDraftEndpoint>(206, "\"name\":\"done\""));
        var mixer = new UnityEngine.Audio.AudioMixer();
        // Two snapshots of one mixer; currentSnapshot shows which was set last.
        var calm = mixer.AddSnapshot("calm");
        var tense = mixer.AddSnapshot("tense");
        // A SetDynamicMusic command with zero crossfade and its snapshot bound through a slot.
        string Music(string snapshot) => "{\"_cmdNm\":\"SetDynamicMusic\",\"_wait\":true,\"_serPrms\":[" + Str(P("snapCrossFadeTime", 0)) + "," + Str(Slot("snapshot", snapshot)) + "]}";
        // A DebugLog command in the same form.
        string Log(string m) => "{\"_cmdNm\":\"DebugLog\",\"_wait\":true,\"_serPrms\":[" + Str(P("Message", m)) + "]}";
        var director = ScriptableObject.CreateInstance<NightDraftDirector>();
        // Director entries are keyed by draft node id, and the localContext maps the calm and
        // tense tags to the snapshots.
        JsonUtility.FromJsonOverwrite("{\"draftLink\":" + Ref(draft) + ",\"localContext\":" + Context(("calm", calm), ("tense", tense)) + ",\"_entries\":["
            + "{\"nodeID\":201,\"scriptCommands\":[" + Music("calm") + "," + Log("d201") + "]},"
            + "{\"nodeID\":202,\"scriptCommands\":[" + Music("tense") + "," + Log("d202") + "]},"
            + "{\"nodeID\":204,\"scriptCommands\":[" + Log("d204") + "]}]}", director);
        // Line texts go into the same log as the director's messages, so one ordered list shows
        // when each ran.
        Stage().read = (line, done) => { log.Add("line " + line.text); done(); };
        string ended = null;

        // No draft is passed; the player takes it from the director's draftLink. The order shows
        // each node's commands running before its line.
        new RalraniaNightDraftPlayer(null, director, e => ended = e).Run(director.localContext);
        Engine.Run(2f);
        Assert.Equal(new[] { "d201", "line Hello", "d202", "line Pity", "d204", "line Glad", "line Odd" }, log.Where(l => l.StartsWith("d2") || l.StartsWith("line")));
        Assert.Same(tense, mixer.currentSnapshot);
        Assert.Equal("done", ended);

        log.Clear();
        // Music is set back to calm before the resume, so only a replay can bring tense back.
        calm.TransitionTo(0);
        ended = null;
        // Resuming at 205 inside option 207 of choice 203 plays only L4. The test expects none of
        // the DebugLog commands to rerun, yet the music is tense again, from node 202's command.
        new RalraniaNightDraftPlayer(null, director, e => ended = e).RunFromState(director.localContext, new List<int> { 203, 205 });
        Engine.Run(2f);
        Assert.Equal(new[] { "line Odd" }, log.Where(l => l.StartsWith("d2") || l.StartsWith("line")));
        Assert.Same(tense, mixer.currentSnapshot);
        Assert.Equal("done", ended);
    }

    // A game restored from its progress blobs, as RalraniaGameInstance builds one from a save.
    class RestoredGame : GameInstance
    {
        public RestoredGame(List<ProgressMapSaveBlob> blobs)
        {
            // The factory lets the progression manager make a draft player whenever a node plays a
            // draft; the saved blobs give the state to restore.
            _progressionManager = new ProgressionManager((d, dir, end) => new RalraniaNightDraftPlayer(d, dir, end), blobs);
        }
    }

    /// <summary>
    /// Invokes the private ToSaveData by reflection with the argument true.
    /// </summary>
    static List<ProgressMapSaveBlob> Save(ProgressionManager manager) =>
        (List<ProgressMapSaveBlob>)typeof(ProgressionManager).GetMethod("ToSaveData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(manager, new object[] { true });

    static ProgressBehaviour Behaviour(ProgressionMap map)
    {
        ProgressBehaviour b = null;
        // The map is assigned after AddComponent, inside Engine.Build.
        Engine.Build(() => { b = new GameObject(map.name).AddComponent<ProgressBehaviour>(); b.map = map; });
        return b;
    }

    /// <summary>
    /// Each event is written with nextID -1.
    /// </summary>
    static string Ev(params string[] names) => "\"_evs\":[" + string.Join(",", names.Select(n => "{\"eventName\":\"" + n + "\",\"nextID\":-1}")) + "]";

    [Fact]
    public void ProgressMapAdvancesThroughItsNodesAndNestedMapAndIsRestoredFromItsBlobs()
    {
        var (bank, _, _) = Bank("ch3");
        var pack = Pack("L1|ana|One", "L2|ana|Two", "L3|ana|Three", "L4|ana|Four");
        var a = Draft("a", pack, bank, E<NightDraftLine>(301, "\"lineID\":\"L1\""), E<NightDraftEndpoint>(302, "\"name\":\"next\""));
        var b = Draft("b", pack, bank, E<NightDraftLine>(311, "\"lineID\":\"L2\""), E<NightDraftEndpoint>(312, "\"name\":\"fin\""));
        var c = Draft("c", pack, bank, E<NightDraftLine>(321, "\"lineID\":\"L3\""), E<NightDraftWait>(322, "\"waitTime\":5"), E<NightDraftLine>(323, "\"lineID\":\"L4\""));
        // Node 1 plays a and follows "next" to node 2. Node 2 has an added event "done" leading to
        // node 3, which plays c.
        var chapter = Graph<ProgressionMap>(
            N<ProgressNode>(1, "next>2.In", "\"_drft\":" + Ref(a) + "," + Ev("next")),
            N<ProgressNode>(2, "done>3.In", "\"_addEvs\":[\"done\"]," + Ev("done")),
            N<ProgressNode>(3, "", "\"_drft\":" + Ref(c)));
        // Node 11 plays b and follows "fin" to end node 12, which pushes "done" to the parent.
        var scene = Graph<ProgressionMap>(
            N<ProgressNode>(11, "fin>12.In", "\"_drft\":" + Ref(b) + "," + Ev("fin")),
            N<ProgressNode>(12, "", "\"_endNode\":true,\"_pushParentString\":\"done\""));
        // Makes scene a map nested under chapter node 2.
        JsonUtility.FromJsonOverwrite("{\"_parent\":" + Ref(chapter.GetNode(2)) + "}", scene);
        var played = Stage().lines;
        var game = GameInstance.current;
        var chapterBehaviour = Behaviour(chapter);
        var sceneBehaviour = Behaviour(scene);

        // Begun before chapter reaches node 2, the scene plays nothing.
        sceneBehaviour.Begin();
        Assert.Empty(played);
        // Chapter plays a ("One") and ends on "next", so by 0.5 s its path is [1, 2].
        chapterBehaviour.Begin();
        Engine.Run(0.5f);
        Assert.Equal(new[] { 1, 2 }, game.progressionManager.GetTracker(chapter).currentState.pathTaken);
        Assert.True(game.progressionManager.IsProgressNodePassed(chapter.GetProgressNode(1)));
        Assert.True(game.progressionManager.IsProgressNodeActive(chapter.GetProgressNode(2)));
        // Now the scene plays b ("Two") and reaches node 12, whose "done" moves chapter to node 3.
        // Draft c plays "Three" and waits 5 s.
        sceneBehaviour.Begin();
        Engine.Run(1f);
        Assert.Equal(new[] { "ana:One", "ana:Two", "ana:Three" }, played);
        Assert.True(game.progressionManager.IsProgressNodeActive(chapter.GetProgressNode(3)));

        // The blobs pass through JsonUtility as a save file would hold them.
        var blobs = JsonUtility.FromJson<SavedBlobs>(JsonUtility.ToJson(new SavedBlobs { blobs = Save(game.progressionManager) })).blobs;
        var saved = blobs.Find(x => x.mapName == chapter.name);
        Assert.Equal(new[] { 1, 2, 3 }, saved.pathTaken);
        // The draft position saved for the chapter is the wait node 322.
        Assert.Equal(new[] { 322 }, saved.ndStack);

        Engine.Reset();
        var restored = new RestoredGame(blobs);
        restored.Begin();
        // The shot is shown by hand because Stage would begin a new RalraniaGameInstance.
        shot = new GameObject("shot").AddComponent<RecordingShot>();
        RalraniaGameInstance.current.ShowShot(shot, RalraniaShotTransitionType.Cut);
        Behaviour(chapter).Begin();
        // Draft c resumes at node 322, so its 5 s wait runs again in full, and only "Four" plays
        // within 5.5 s.
        Engine.Run(5.5f);
        Assert.Equal(new[] { "ana:Four" }, shot.lines);
        Assert.True(restored.progressionManager.IsProgressNodePassed(scene.GetProgressNode(11)));

        // Rolling back to the entry node leaves the path as [1].
        restored.progressionManager.RollBackTrackerTo(chapter.entryProgressNode);
        Assert.Equal(new[] { 1 }, restored.progressionManager.GetTracker(chapter).currentState.pathTaken);
    }

    [Serializable]
    class SavedBlobs { public List<ProgressMapSaveBlob> blobs; }

    [Fact]
    public void ProgressNodesKeepOnePortPerEventAndAStalePathStillAdvances()
    {
        var (bank, _, _) = Bank("ch9");
        var map = Graph<ProgressionMap>(
            N<ProgressNode>(1, "next>2.In", Ev("next")),
            N<ProgressNode>(2, ""),
            N<ProgressNode>(3, "", "\"_addEvs\":[\"out\",\"a\",\"b\",\"c\"]"));
        var node = map.GetProgressNode(3);
        node.draft = Draft("door", Pack(), bank, E<NightDraftEndpoint>(901, "\"name\":\"out\""));
        // "out" comes from both the draft's endpoint and the added events, yet appears once in
        // eventNames.
        node.Refresh();
        Assert.Equal(new[] { "out", "a", "b", "c" }, node.eventNames);
        node.additionalEvents.Remove("a");
        node.additionalEvents.Remove("b");
        // After "a" and "b" are removed from the added events, Refresh drops the port for "b" and
        // keeps the one for "c".
        node.Refresh();
        Assert.Null(node.GetPort("b"));
        Assert.NotNull(node.GetPort("c"));

        // A path saved before the map changed: 1 no longer leads to 3.
        var game = new RestoredGame(new List<ProgressMapSaveBlob> { new ProgressMapSaveBlob(map.name) { pathTaken = new List<int> { 1, 3 } } });
        game.Begin();
        Assert.True(game.progressionManager.IsProgressNodeActive(map.GetProgressNode(1)));
        game.progressionManager.GetTracker(map).TriggerEnd("next");
        Assert.True(game.progressionManager.IsProgressNodeActive(map.GetProgressNode(2)));
    }

    [Fact]
    public void APathIsFoundThroughAParentAlreadyTriedInAnotherBranch()
    {
        // 1 -> 4 -> 5 and 2 -> 3 -> 5, 2 -> 4; nothing leads to 2, and 5 tries 3 first, 4 tries 2 first.
        var map = Graph<ProgressionMap>(
            N<ProgressNode>(1, "", Ev("c")),
            N<ProgressNode>(2, "", Ev("a", "c")),
            N<ProgressNode>(3, "In>2.a", Ev("t")),
            N<ProgressNode>(4, "In>2.c In>1.c", Ev("t")),
            N<ProgressNode>(5, "In>3.t In>4.t"));
        // Trace: 5 tries parent 3, whose only parent 2 has none and is not the entry. 4 tries 2
        // again, then 1, the entry, so the path is 1, 4, 5.
        Assert.Equal(new[] { 1, 4, 5 }, map.GetPathFromStartToNode(map.GetProgressNode(5)));
    }

    [Fact]
    public void SendersReachTheirReceiversAndConditionsReadGlobalVariables()
    {
        var script = Graph<JalriRix>(N<EntryNodeContent>(1, "Next>2.Last"), C(2, "", Cmd("DebugLog", P("Message", "left"))));
        MessageForwarder forwarder = null;
        CollisionForwarder hits = null;
        CollisionTrigger zone = null;
        CollisionReceiver hitsIn = null;
        Interactable door = null;
        MessageReceiver splitterIn = null;
        // Everything that should count fires forwarderIn. The player runs the script, which logs
        // "left", when playerIn fires, then fires forwarderIn when done. The zone's exit, the
        // splitter's second step and the door also reach these receivers.
        Engine.Build(() =>
        {
            var forwarderIn = ScriptableObject.CreateInstance<MessageReceiver>();
            var playerIn = ScriptableObject.CreateInstance<MessageReceiver>();
            hitsIn = ScriptableObject.CreateInstance<CollisionReceiver>();
            splitterIn = ScriptableObject.CreateInstance<MessageReceiver>();
            var go = new GameObject("wiring");
            forwarder = go.AddComponent<MessageForwarder>();
            JsonUtility.FromJsonOverwrite("{\"In\":" + Ref(forwarderIn) + "}", forwarder);
            hits = go.AddComponent<CollisionForwarder>();
            JsonUtility.FromJsonOverwrite("{\"In\":" + Ref(hitsIn) + "}", hits);
            JsonUtility.FromJsonOverwrite("{\"script\":" + Ref(script) + ",\"In\":" + Ref(playerIn) + ",\"OnDone\":{\"targets\":[" + Ref(forwarderIn) + "]}}", go.AddComponent<JalriRixPlayer>());
            JsonUtility.FromJsonOverwrite("{\"OnStart\":{\"targets\":[" + Ref(forwarderIn) + "]}}", go.AddComponent<StartTrigger>());
            zone = new GameObject("zone").AddComponent<CollisionTrigger>();
            JsonUtility.FromJsonOverwrite("{\"OnEnter\":{\"targets\":[" + Ref(forwarderIn) + "]},\"OnExit\":{\"targets\":[" + Ref(playerIn) + "]}}", zone);
            JsonUtility.FromJsonOverwrite("{\"In\":" + Ref(splitterIn) + ",\"repeatFinal\":true,\"sequence\":[{\"targets\":[" + Ref(forwarderIn) + "]},{\"targets\":[" + Ref(playerIn) + "]}]}",
                go.AddComponent<SequenceSplitter>());
            var prompt = Engine.NewPrefab("prompt");
            prompt.AddComponent<Animator>();
            prompt.AddComponent<UnityEngine.UI.Text>();
            door = new GameObject("door").AddComponent<Interactable>();
            door.buttonPromptPrefab = prompt.AddComponent<ButtonPrompt>();
            JsonUtility.FromJsonOverwrite("{\"OnPressed\":{\"targets\":[" + Ref(forwarderIn) + "]}}", door);
        });
        int messages = 0;
        forwarder.onTriggered = () => messages++;
        Collider hit = null;
        hits.onTriggered = c => hit = c;

        // The first step fires StartTrigger, giving message 1.
        Engine.Step();
        Assert.Equal(1, messages);
        var area = zone.gameObject.AddComponent<BoxCollider>();
        var hero = new GameObject("hero") { tag = "Player" }.AddComponent<BoxCollider>();
        var friend = new GameObject("friend") { tag = "Player" }.AddComponent<BoxCollider>();
        // Two Player-tagged colliders enter, but only the first entry fires, so messages is 2.
        Physics.SendTrigger(area, hero, true);
        Physics.SendTrigger(area, friend, true);
        Assert.Equal(2, messages);
        // The exit fires only when the last one leaves: one "left", then the player's done message
        // makes 3.
        Physics.SendTrigger(area, hero, false);
        Assert.Equal(0, Count("left"));
        Physics.SendTrigger(area, friend, false);
        Assert.Equal(1, Count("left"));
        Assert.Equal(3, messages);
        // Switching the trigger off with the hero inside is his exit; back on, his next entry counts.
        Physics.SendTrigger(area, hero, true);
        zone.enabled = false;
        Assert.Equal(2, Count("left"));
        zone.enabled = true;
        Physics.SendTrigger(area, hero, true);
        Assert.Equal(6, messages);

        // The splitter's input fires its events in turn, then repeats the last.
        var step = new MessageEvent();
        step.Connect(splitterIn);
        // The first step fires forwarderIn (7). The next two both repeat the final target, running
        // the player twice: "left" reaches 4 and messages 9.
        step.Trigger();
        Assert.Equal(7, messages);
        step.Trigger();
        step.Trigger();
        Assert.Equal(4, Count("left"));

        // A door whose use is switched off is not pressed when examined close up; switched on, it is.
        door.EnableUse(false);
        door.SetClose();
        Engine.Step();
        // With use switched off, examining the door close up presses nothing, so messages stays 9.
        door.OnExamined();
        Assert.Equal(9, messages);
        door.EnableUse(true);
        door.SetClose();
        Engine.Step();
        // With use switched on, the same examination presses it, giving 10.
        door.OnExamined();
        Assert.Equal(10, messages);

        var collision = new CollisionEvent();
        collision.Connect(hitsIn);
        // A collision event hands its collider to the forwarder's callback.
        collision.Trigger(hero);
        Assert.Same(hero, hit);
        var said = ScriptableObject.CreateInstance<StringReceiver>();
        string heard = null;
        said.Bind(t => heard = t);
        var speech = new StringEvent();
        speech.Connect(said);
        speech.Trigger("hello");
        Assert.Equal("hello", heard);

        // Globals door = true and keys = 3. AND of door and 3 > 5 is false, and OR of them is
        // true.
        Globals(P("door", true), P("keys", 3));
        Assert.True(new TriggerCondition { conditionType = ConditionType.If, flagName = "door" }.isTrue);
        Assert.False(new TriggerCondition { conditionType = ConditionType.IfNot, flagName = "door" }.isTrue);
        Assert.True(new TriggerCondition { conditionType = ConditionType.IfLess, intName = "keys", compareValue = 5 }.isTrue);
        var both = new NestedTriggerCondition { conditionType = ConditionType.AndChildren };
        both.children.Add(new TriggerCondition { conditionType = ConditionType.If, flagName = "door" });
        both.children.Add(new TriggerCondition { conditionType = ConditionType.IfGreater, intName = "keys", compareValue = 5 });
        Assert.False(both.isTrue);
        both.conditionType = ConditionType.OrChildren;
        Assert.True(both.isTrue);
    }

    [Fact]
    public void ComparisonAndBooleanNodesFeedAnIf()
    {
        // If( (3 < 5) AND NOT(false) ) -> "yes"
        var script = Graph<JalriRix>(
            N<EntryNodeContent>(1, "Next>2.Last"),
            N<IfNodeContent>(2, "Input>3.Return NextIfTrue>8.Last NextIfFalse>9.Last"),
            N<BooleanOpNodeContent>(3, "LeftInput>4.Return RightInput>7.Return", "\"_operationType\":0"),
            N<ComparisonNodeContent>(4, "LeftInput>5.Return RightInput>6.Return", "\"_comparisonType\":3"),
            C(5, "", Cmd("Integer", P("value", 3))),
            C(6, "", Cmd("Float", P("value", 5.5))),
            N<BooleanOpNodeContent>(7, "LeftInput>10.Return", "\"_operationType\":3"),
            C(8, "", Cmd("DebugLog", P("Message", "yes"))),
            C(9, "", Cmd("DebugLog", P("Message", "no"))),
            C(10, "", Cmd("Flag", P("value", false))));
        // Flag is false, so the If takes NextIfTrue and logs "yes". With the flag set true, the
        // rerun logs "no".
        script.Run();
        Assert.Equal(1, Count("yes"));
        Prm(script, 10, "value").value = true;
        script.Run();
        Assert.Equal(1, Count("no"));
    }

    [Fact]
    public void PlayLinesSpeaksEachLineOfItsPackageAndFiresTheLinesPorts()
    {
        // The package is registered under the name LoadDlgPack and PlayLines use.
        Engine.RegisterResource("harbour", Pack("a|ana|Ahoy", "b|ben|Aye"));
        // A list parameter of two string keys, "a" and "b", in play order.
        string keys = "{\"nm\":\"lineKeys\",\"typ\":\"VelveZo.JalriRix.DialogueLinesListParameter\",\"gTyp\":\"System.String\",\"val\":["
            + "{\"nm\":\"Elem0\",\"typ\":\"VelveZo.JalriRix.StringParameter\",\"val\":\"a\"},{\"nm\":\"Elem1\",\"typ\":\"VelveZo.JalriRix.StringParameter\",\"val\":\"b\"}]}";
        var script = Graph<JalriRix>(
            N<EntryNodeContent>(1, "Next>2.Last"),
            C(2, "Next>3.Last", Cmd("LoadDlgPack", P("packageName", "harbour"), P("async", false))),
            C(3, "NextOption_1>4.Last Next>5.Last", Cmd("PlayLines", P("package", "harbour"), keys)),
            C(4, "", Cmd("DebugLog", P("Message", "second line"))),
            C(5, "", Cmd("DebugLog", P("Message", "done"))));
        // Each line finishes 0.5 s after it starts, through AsyncHelper.
        Stage().read = (line, done) => { log.Add("line " + line.text); AsyncHelperDelay(done); };

        script.Run();
        Engine.Run(3f);
        // NextOption_1 fires between the lines, after Ahoy ends and before Aye plays; Next fires
        // once both are done.
        Assert.Equal(new[] { "line Ahoy", "second line", "line Aye", "done" }, log.Where(l => l.StartsWith("line") || l == "second line" || l == "done"));
        // No "loaded on the spot" message appears, because node 2 loaded the package first.
        Assert.DoesNotContain(log, l => l.Contains("loaded on the spot"));
    }

    static void AsyncHelperDelay(Action done) => VelveZo.Core.AsyncHelper.StartCoroutine(new WaitForSeconds(0.5f), done);

    [Fact]
    public void ConditionalOptionsAreOfferedOnlyWhileTheyHoldAndAResumeFollowsTheRecordedOne()
    {
        var (bank, _, _) = Bank("ch4");
        // Option 402 is always offered; option 405 sits inside an IfElse on met.
        var draft = Draft("riddle", Pack("L1|ana|Plain", "L2|ana|Secret", "L3|ana|After", "O1|ben|Ask", "O2|ben|Whisper"), bank,
            E<NightDraftChoice>(401, "",
                E<NightDraftChoiceOption>(402, "\"choiceTextID\":\"O1\"", E<NightDraftLine>(403, "\"lineID\":\"L1\"")),
                E<NightDraftIfElse>(404, Var("met", "ch4met"), E<NightDraftChoiceOption>(405, "\"choiceTextID\":\"O2\"", E<NightDraftLine>(406, "\"lineID\":\"L2\"")))),
            E<NightDraftLine>(407, "\"lineID\":\"L3\""),
            E<NightDraftEndpoint>(408, "\"name\":\"out\""));
        var mixer = new UnityEngine.Audio.AudioMixer();
        var calm = mixer.AddSnapshot("calm");
        var secret = mixer.AddSnapshot("secret");
        var director = ScriptableObject.CreateInstance<NightDraftDirector>();
        JsonUtility.FromJsonOverwrite("{\"draftLink\":" + Ref(draft) + ",\"localContext\":" + Context(("s", secret)) + ",\"_entries\":[{\"nodeID\":406,\"scriptCommands\":[{\"_cmdNm\":\"SetDynamicMusic\",\"_wait\":true,\"_serPrms\":["
            + Str(P("snapCrossFadeTime", 0)) + "," + Str(Slot("snapshot", "s")) + "]}]}]}", director);
        var shot = Stage();
        var offered = new List<string[]>();
        // Records each set of offered texts and picks the last option.
        shot.choose = c => { offered.Add(c.options.Select(o => o.text).ToArray()); return c.options.Count - 1; };

        new RalraniaNightDraftPlayer(null, director, e => { }).Run(director.localContext);
        Engine.Run(1f);
        // The first run, with met false, offered only "Ask". Met is set true before the second
        // run.
        GameInstance.current.variables.SetState(bank, "ch4met", true);
        new RalraniaNightDraftPlayer(null, director, e => { }).Run(director.localContext);
        Engine.Run(1f);
        Assert.Equal(new[] { "Ask" }, offered[0]);
        Assert.Equal(new[] { "Ask", "Whisper" }, offered[1]);
        Assert.Equal(new[] { "ana:Plain", "ana:After", "ana:Secret", "ana:After" }, shot.lines);
        // The choice record holds the option picked last, Whisper's 405.
        Assert.Equal(405, RalraniaGameInstance.current.GetChoiceRecord("riddle", 401));

        calm.TransitionTo(0);
        // The resume follows recorded option 405, so node 406's music command replays and sets
        // secret.
        new RalraniaNightDraftPlayer(null, director, e => { }).RunFromState(director.localContext, new List<int> { 407 });
        Engine.Run(1f);
        Assert.Same(secret, mixer.currentSnapshot);
    }

    [Fact]
    public void AResumeReplaysTheDirectorPastANestedListThatEndsItsParentsList()
    {
        var (bank, _, _) = Bank("ch8");
        var draft = Draft("cellar", Pack("L1|ana|Down", "L2|ana|Dark", "L3|ana|Up", "O1|ben|Go"), bank,
            E<NightDraftChoice>(801, "", E<NightDraftChoiceOption>(802, "\"choiceTextID\":\"O1\"",
                E<NightDraftIf>(803, "", E<NightDraftIfElse>(804, "", E<NightDraftLine>(805, "\"lineID\":\"L1\""))))),
            E<NightDraftLine>(806, "\"lineID\":\"L2\""),
            E<NightDraftLine>(807, "\"lineID\":\"L3\""));
        var mixer = new UnityEngine.Audio.AudioMixer();
        mixer.AddSnapshot("calm").TransitionTo(0);
        var tense = mixer.AddSnapshot("tense");
        var director = ScriptableObject.CreateInstance<NightDraftDirector>();
        JsonUtility.FromJsonOverwrite("{\"draftLink\":" + Ref(draft) + ",\"localContext\":" + Context(("t", tense)) + ",\"_entries\":[{\"nodeID\":806,\"scriptCommands\":[{\"_cmdNm\":\"SetDynamicMusic\",\"_wait\":true,\"_serPrms\":["
            + Str(P("snapCrossFadeTime", 0)) + "," + Str(Slot("snapshot", "t")) + "]}]}]}", director);
        var shot = Stage();
        // Records option 802 as if that choice had been made before.
        RalraniaGameInstance.current.RecordChoice("cellar", 801, 802);

        // The replay walks through 802's nested If list, which ends together with the option's
        // list, reaches node 806's music command and plays only "Up".
        new RalraniaNightDraftPlayer(null, director, e => { }).RunFromState(director.localContext, new List<int> { 807 });
        Engine.Run(1f);
        Assert.Same(tense, mixer.currentSnapshot);
        Assert.Equal(new[] { "ana:Up" }, shot.lines);
    }

    [Fact]
    public void ChoicesAreRecordedPerConversationAndSurviveTheSaveBlobs()
    {
        var (bank, _, _) = Bank("ch5");
        var pack = Pack("O1|ben|Left", "O2|ben|Right");
        // Both drafts use the same ids, so records can be told apart only by draft name.
        string Choice() => E<NightDraftChoice>(500, "", E<NightDraftChoiceOption>(501, "\"choiceTextID\":\"O1\""), E<NightDraftChoiceOption>(502, "\"choiceTextID\":\"O2\""));
        var shot = Stage();
        shot.choose = c => 1;
        new RalraniaNightDraftPlayer(Draft("first", pack, bank, Choice()), null, e => { }).Run();
        Engine.Run(0.5f);
        shot.choose = c => 0;
        new RalraniaNightDraftPlayer(Draft("second", pack, bank, Choice()), null, e => { }).Run();
        Engine.Run(0.5f);

        var game = RalraniaGameInstance.current;
        // Choice records are kept per draft name: "first" picked index 1 (502), "second" index 0
        // (501).
        Assert.Equal(502, game.GetChoiceRecord("first", 500));
        Assert.Equal(501, game.GetChoiceRecord("second", 500));
        // An unknown draft name or choice id gives -1.
        Assert.Equal(-1, game.GetChoiceRecord("third", 500));
        Assert.Equal(-1, game.GetChoiceRecord("first", 999));
        // Recording again replaces the earlier option.
        game.RecordChoice("first", 500, 501);
        Assert.Equal(501, game.GetChoiceRecord("first", 500));

        var save = new RalraniaSaveData();
        save.nsChoiceBlobs.AddRange(game.choiceRecords);
        // The records pass through a typed save and load, and each draft's record survives it.
        var loaded = VelveZo.Core.JsonUtilityExtension.DeserializeWithType<RalraniaSaveData>(VelveZo.Core.JsonUtilityExtension.SerializeWithType(save));
        Assert.Equal(501, loaded.nsChoiceBlobs.Find(r => r.script == "first").GetChoiceRecord(500));
        Assert.Equal(501, loaded.nsChoiceBlobs.Find(r => r.script == "second").GetChoiceRecord(500));
    }

    [Fact]
    public void ADraftPlayerPlacedInTheSceneRunsItsDraftFromAScript()
    {
        var (bank, _, _) = Bank("ch6");
        var draft = Draft("well", Pack("L1|ana|Deep"), bank, E<NightDraftLine>(601, "\"lineID\":\"L1\""), E<NightDraftEndpoint>(602, "\"name\":\"up\""));
        var shot = Stage();
        RalraniaNightDraftPlayerBehaviour player = null;
        Engine.Build(() =>
        {
            player = new GameObject("well player").AddComponent<RalraniaNightDraftPlayerBehaviour>();
            // The behaviour's draft field is set while it is built, inside Engine.Build.
            JsonUtility.FromJsonOverwrite("{\"draft\":" + Ref(draft) + "}", player);
        });
        var script = Graph<JalriRix>(N<EntryNodeContent>(1, "Next>2.Last"), C(2, "", Cmd("RunDraftPlayer", Slot("player", "p"))));

        // RunDraftPlayer reaches the behaviour through slot p. It plays "Deep" and logs the
        // player's name with the endpoint it ended on.
        script.RunWithContext(Ctx(("p", player)));
        Engine.Run(0.5f);
        Assert.Equal(new[] { "ana:Deep" }, shot.lines);
        Assert.Contains("Draft player well player ended with endpoint up", log);
    }
}
