/*
 * Checks the camera rig and its nodes, splines and spline mappers, zone loading, environment
 * actions, hints, the water-column puzzle and tap handling by building objects in the engine
 * harness and stepping frames. Rigs are built from prefabs and cloned so their nodes go through
 * serialization, then cut or transitioned and compared against positions worked out from node
 * settings. Static state that outlives a test, the camera lock and the current game instances, is
 * reset in the constructor, and log lines are kept with their type so draft results can be
 * matched. Several tests begin a debug game instance first so that hints, variables and
 * environment actions find a current instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelveZo.Core;
using VelveZo.Core.GameInstancing;
using VelveZo.NightDraft;
using VelveZo.Variables;
using VelveZo.CameraRig;
using VelveZo.Splines;
using VelveZo.ZoneManagement;
using Xunit;

/// <summary>
/// Camera rig, splines, zones, environment actions and taps.
/// </summary>
public class CameraTests : EngineTest
{
    /// <summary>
    /// Every member, public or not, static or instance; the helpers use it to reach private fields.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    readonly List<string> _log = new List<string>();

    public CameraTests()
    {
        // The camera lock and both current-instance fields are static, so they are cleared here to
        // keep state from leaking between tests.
        CameraRig.LockCamera(false);
        typeof(RalraniaGameInstance).GetField("_current", All).SetValue(null, null);
        typeof(GameInstance).GetField("_current", All).SetValue(null, null);
        // Each line is stored as type then text, e.g. "Log: Draft player Player ended with
        // endpoint filled".
        Application.logMessageReceived += (text, stack, type) => _log.Add(type + ": " + text);
    }

    /// <summary>
    /// Writes a private field through reflection on the object's runtime type.
    /// </summary>
    static void Set(object target, string field, object value) => target.GetType().GetField(field, All).SetValue(target, value);

    static void Near(Vector3 expected, Vector3 actual, float eps = 1e-3f)
    {
        // Vectors match when their distance is under eps, 0.001 by default.
        Assert.True((expected - actual).magnitude < eps, "expected " + expected + " got " + actual);
    }

    static Camera NewCamera(bool orthographic = true)
    {
        var cam = new GameObject("Camera").AddComponent<Camera>();
        cam.orthographic = orthographic;
        return cam;
    }

    // A rig as a scene holds it: its nodes go through the rig's serialization on the way in.
    static CameraRig NewRig(Camera cam, Transform target, params CameraNode[] nodes)
    {
        var prefab = Engine.NewPrefab("Rig");
        var rig = prefab.AddComponent<CameraRig>();
        rig.cameraRef = cam;
        rig.target = target;
        rig.nodes.AddRange(nodes);
        // The prefab itself stays as it is; callers get the clone.
        return Object.Instantiate(prefab).GetComponent<CameraRig>();
    }

    // Spline at the origin built by the editor tools: one row, nodes (0,0,0) and (0,0,1).
    static SplineMapper NewSplineAndMapper(float[] u, float[] v)
    {
        var spline = new GameObject("Spline").AddComponent<Spline>();
        spline.AddU();
        spline.AddV();
        spline.AddV();
        var mapper = new GameObject("Mapper").AddComponent<SplineMapper>();
        mapper.targetSpline = spline;
        // One u entry and two v entries match the single row of two nodes.
        mapper.uMapped = u.ToList();
        mapper.vMapped = v.ToList();
        return mapper;
    }

    [Fact]
    public void RigRestoresItsNodesAndTransitionRunsThemFrameByFrame()
    {
        var cam = NewCamera();
        var target = new GameObject("Target").transform;
        target.position = new Vector3(0, 0, 5);
        var center = new GameObject("Center").transform;
        // The target at z 5 is halfway across the v range 0 to 10, so it maps to v 0.5 on the
        // spline.
        var mapper = NewSplineAndMapper(new[] { 0f }, new[] { 0f, 10f });

        var rig = NewRig(cam, target,
            new CameraNodeSpline { splineMapper = mapper },
            new CameraNodeOffset { offset = new Vector3(1, 0, 0) },
            new CameraNodeParallax { centerPoint = center, scaleX = 2, scaleZ = 2 },
            new CameraNodeSetRotation { rotation = 90 },
            new CameraNodeVelocity());

        Assert.Equal(new[] { typeof(CameraNodeSpline), typeof(CameraNodeOffset), typeof(CameraNodeParallax), typeof(CameraNodeSetRotation), typeof(CameraNodeVelocity) },
            rig.nodes.Select(n => n.GetType()));
        Assert.Same(mapper, rig.GetNode<CameraNodeSpline>().splineMapper);
        Assert.Same(center, rig.GetNode<CameraNodeParallax>().centerPoint);
        Assert.Equal(new Vector3(1, 0, 0), rig.GetNode<CameraNodeOffset>().offset);

        // The camera is held at the origin by another rig; this one stands away from it.
        NewRig(cam, null).CutToAt(Vector3.zero, Quaternion.identity);
        // The rig sits away from the origin, where the other rig left the camera, so the move to
        // the node pose can be seen.
        rig.transform.position = new Vector3(-4, 4, 0);
        rig.TransitionTo();
        Assert.Same(rig, CameraRig.current);
        // Taking over parents the camera to the rig.
        Assert.Same(rig.transform, cam.transform.parent);

        // Spline (0,0,0.5), offset (1,0,0.5), parallax x2 from the centre (2,0,1); the velocity node
        // eases the camera there from where the other rig held it.
        Engine.Step();
        float x = cam.transform.position.x;
        // After one frame the camera has moved only part of the way from x 0 toward 2, showing the
        // velocity node eases rather than jumps.
        Assert.InRange(x, 0.001f, 0.5f);
        Engine.Run(15);
        Near(new Vector3(2, 0, 1), cam.transform.position);
        // The set-rotation node turns the camera 90 degrees about z, checked to one decimal.
        Assert.Equal(90f, cam.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void CutToAtPlacesTheCameraAndTakesZAsOrthographicSize()
    {
        var perspective = NewCamera(false);
        var rig = NewRig(perspective, null);
        // A perspective camera takes the given point unchanged.
        rig.CutToAt(new Vector3(1, 2, 3));
        Assert.Equal(new Vector3(1, 2, 3), perspective.transform.position);

        var cam = NewCamera();
        rig = NewRig(cam, null, new CameraNodeOffset());
        // An orthographic camera uses z as its size, 4 here, and sits at z -50.
        rig.CutToAt(new Vector3(1, 2, 4));
        Assert.Equal(new Vector3(1, 2, -50), cam.transform.position);
        Assert.Equal(4f, cam.orthographicSize);
        Engine.Step(3);
        // With a zero offset node the following frames leave the cut position alone.
        Assert.Equal(new Vector3(1, 2, -50), cam.transform.position);
    }

    [Fact]
    public void AHardCutLandsOnTheNodesPoseWithNoMomentum()
    {
        var cam = NewCamera(false);
        var rig = NewRig(cam, null, new CameraNodeOffset { offset = new Vector3(1, 1, -3) }, new CameraNodeVelocity());
        rig.transform.position = new Vector3(4, 4, 0);

        // The camera lands in the frame of the cut, and the next frame eases on from there.
        rig.CutTo();
        // The rig at (4,4,0) plus the offset (1,1,-3) gives (5,5,-3) in the frame of the cut.
        Assert.Equal(new Vector3(5, 5, -3), cam.transform.position);
        Engine.Step();
        Near(new Vector3(5, 5, -3), cam.transform.position, 0.05f);

        // After a second of drifting, a hard CutToCam with no position lands at once and drops the speed.
        Engine.Run(1);
        // With no position given, the cut starts from the camera's current position and the offset
        // node adds (1,1,-3) once more.
        Vector3 landed = cam.transform.position + new Vector3(1, 1, -3);
        StaticScriptCommands.CutToCam(rig, true, null, 0);
        Near(landed, cam.transform.position);
        Engine.Step();
        Near(landed, cam.transform.position, 0.05f);
    }

    [Fact]
    public void SetOrthoSetsTheSizeAndLetterboxZoomZoomsInWhileTheLetterboxIsOn()
    {
        var cam = NewCamera();
        Engine.Build(() => new GameObject("Letterbox").AddComponent<Letterbox>());
        NewRig(cam, null, new CameraNodeSetOrtho { orthoSize = 6 }).CutTo();
        // The size node sets orthographic size 6 at the cut.
        Assert.Equal(6f, cam.orthographicSize);

        // The zoom eases in over half a second and holds; with the letterbox off it eases back out.
        var rig = NewRig(cam, null, new CameraNodeLetterboxZoom { amount = 2, speed = 4 });
        StaticScriptCommands.LetterboxMode(true, rig);
        Engine.Run(1);
        // A zoom of 2 takes size 6 down to 4 while the letterbox is on.
        Assert.Equal(4f, cam.orthographicSize);
        StaticScriptCommands.LetterboxMode(false, rig);
        Engine.Run(1);
        Assert.Equal(6f, cam.orthographicSize);
    }

    [Fact]
    public void LockBlocksCutsUntilASceneLoads()
    {
        var cam = NewCamera(false);
        var rig = NewRig(cam, null);
        // While locked, CutToAt, TransitionTo and CutTo all leave the camera unparented at the
        // origin.
        CameraRig.LockCamera(true);
        rig.CutToAt(new Vector3(5, 0, 0));
        rig.TransitionTo();
        rig.CutTo();
        Assert.Null(cam.transform.parent);
        Assert.Equal(Vector3.zero, cam.transform.position);

        // The lock lasts until an additive scene load is seen on the next frame.
        SceneManager.LoadSceneAsync("Other", LoadSceneMode.Additive);
        Engine.Step();
        Assert.False(CameraRig.isLocked);
        rig.CutToAt(new Vector3(5, 0, 0));
        Assert.Equal(new Vector3(5, 0, 0), cam.transform.position);
    }

    [Fact]
    public void TransitionCarriesPoseAndVelocityAndOnlyTheCurrentRigMoves()
    {
        var cam = NewCamera(false);
        var a = NewRig(cam, null, new CameraNodeOffset { offset = new Vector3(3, 0, 0) }, new CameraNodeVelocity());
        a.CutToAt(Vector3.zero);
        Engine.Step(5);
        Vector3 pose = a.camPosition, velocity = a.velocity;
        // Easing toward x 3 from the origin gives a positive x speed after five frames.
        Assert.True(velocity.x > 0);

        var b = NewRig(cam, null, new CameraNodeOffset { offset = new Vector3(0, 3, 0) }, new CameraNodeVelocity());
        b.TransitionTo();
        // The new rig starts from the old rig's pose and velocity, so the handover has no jump.
        Assert.Equal(pose, b.camPosition);
        Assert.Equal(velocity, b.velocity);

        // b chases upward but keeps some of a's sideways speed; a no longer updates.
        Engine.Step();
        // Only the current rig updates, so rig a keeps the pose it had at the handover.
        Assert.Equal(pose, a.camPosition);
        Assert.True(b.camPosition.x > pose.x && b.camPosition.y > pose.y);
    }

    [Fact]
    public void LocalOffsetFollowsTheRigAndDisabledNodesAreSkipped()
    {
        var cam = NewCamera(false);
        var rig = NewRig(cam, null,
            new CameraNodeSetRotation { rotation = 90 },
            new CameraNodeOffset { offset = new Vector3(1, 0, 0), local = true },
            new CameraNodeOffset { offset = new Vector3(0, 0, 7), enabled = false });
        rig.CutToAt(Vector3.zero);
        Engine.Step(2);
        // The disabled offset's z of 7 does not appear in the result.
        Near(new Vector3(0, 2, 0), cam.transform.position);
    }

    [Fact]
    public void SplineBuiltWithAddUAndAddVSamplesItsNodesAndCurves()
    {
        // Three AddU calls make three rows and two AddV calls give each row two nodes.
        var spline = new GameObject("Spline").AddComponent<Spline>();
        spline.transform.position = new Vector3(10, 0, 0);
        spline.AddU();
        spline.AddV();
        spline.AddV();
        spline.AddU();
        spline.AddU();

        // Rows grow 3 units outward from the spline's own origin.
        Vector3 far = new Vector3(3, 0, 1) + new Vector3(3, 0, 1).normalized * 3;
        Assert.Equal(new[] { Vector3.zero, new Vector3(3, 0, 0), new Vector3(6, 0, 0) }, spline._rows.Select(r => r[0].localPosition));
        Near(far, spline[2, 1].localPosition);

        Near(new Vector3(10, 0, 0), spline.Sample(new Vector2(0, 0)));
        // u 0.5 is halfway between the first two rows, x 0 and 3, so 1.5, plus the spline's x of
        // 10.
        Near(new Vector3(11.5f, 0, 0), spline.Sample(new Vector2(0.5f, 0)));
        Near(new Vector3(10, 0, 0.5f), spline.Sample(new Vector2(0, 0.5f)));
        // u 2 is the third row at x 6, so 16 in world space.
        Near(new Vector3(16, 0, 0), spline.Sample(new Vector2(2, 0)));
        // Coordinates past the grid, (5,5) here, clamp to the last node.
        Near(new Vector3(10, 0, 0) + far, spline.Sample(new Vector2(5, 5)));
    }

    [Fact]
    public void MapperMapsGridPositionsAcrossEverySegment()
    {
        // The mapper's grid spans u 0 to 6 in x and v 0 to 20 in z, measured from the mapper's own
        // position.
        var mapper = NewSplineAndMapper(new[] { 0f, 3f, 6f }, new[] { 0f, 10f, 20f });
        mapper.transform.position = new Vector3(0, 0, 100);

        // x 1.5 is halfway across 0 to 3, and z 105 is 5 past the mapper, halfway across 0 to 10,
        // hence (0.5, 0.5).
        Assert.Equal(new Vector2(0.5f, 0.5f), mapper.GetPositionOnGrid(new Vector3(1.5f, 0, 105)));
        Assert.Equal(new Vector2(1.5f, 1.5f), mapper.GetPositionOnGrid(new Vector3(4.5f, 0, 115)));
        // x 9 and z 130 lie beyond the last entries, so both clamp to 2.
        Assert.Equal(new Vector2(2, 2), mapper.GetPositionOnGrid(new Vector3(9, 0, 130)));
        // Points before the grid clamp to 0 on both axes.
        Assert.Equal(new Vector2(0, 0), mapper.GetPositionOnGrid(new Vector3(-1, 0, 0)));

        mapper.uMapped = new List<float> { 0 };
        // With a single u entry there is no segment, so x maps to 0.
        Assert.Equal(0f, mapper.GetPositionOnGrid(new Vector3(4, 0, 100)).x);
    }

    /// <summary>
    /// A load step that records its label with the names of the scenes loaded at the moment it
    /// runs.
    /// </summary>
    class RecordingLoadAction : LoadAction
    {
        /// <summary>
        /// Shared by every instance and cleared at the start of the zone test.
        /// </summary>
        public static List<string> log = new List<string>();
        public string label;

        public override IEnumerator Execute()
        {
            var loaded = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).Where(s => s.isLoaded).Select(s => s.name);
            log.Add(label + ":" + string.Join(",", loaded));
            yield return null;
        }
    }

    static Zone NewZone(params string[] scenes)
    {
        var zone = ScriptableObject.CreateInstance<Zone>();
        zone.name = string.Join("", scenes);
        // Scenes are named plain objects, and the zone's name joins them, e.g. "A1A2".
        zone.sceneList = scenes.Select(s => new Object { name = s }).ToList();
        return zone;
    }

    static LoadAction Step(string label)
    {
        var action = ScriptableObject.CreateInstance<RecordingLoadAction>();
        action.label = label;
        return action;
    }

    [Fact]
    public void TransitionToZoneRunsPhasesAroundTheSceneLoadsAndCallsBack()
    {
        RecordingLoadAction.log.Clear();
        // The scenes the harness can load by name during the zone test.
        Engine.BuildScenes = new List<string> { "Main", "A1", "A2", "B1" };
        var seq = ScriptableObject.CreateInstance<ZoneTransitionSequence>();
        seq.preloadActions.Add(Step("pre"));
        seq.criticalLoadActions.Add(Step("critical"));
        seq.finishLoadActions.Add(Step("finish"));
        seq.postloadActions.Add(Step("post"));
        var loader = new ZoneLoader();
        var results = new List<bool>();

        loader.TransitionToZone(NewZone("A1", "A2"), seq, results.Add);
        Assert.True(Engine.RunUntil(() => results.Count == 1, 2));
        // currentZone holds the zone's name, made by joining its scene names.
        Assert.Equal("A1A2", loader.currentZone);

        loader.TransitionToZone(NewZone("B1"), seq, results.Add);
        Assert.True(Engine.RunUntil(() => results.Count == 2, 2));
        Assert.Equal("B1", loader.currentZone);
        Assert.Equal(new[] { true, true }, results);
        // Scene loads are started, not awaited; the old zone is unloaded after the preload actions.
        Assert.Equal(new[] {
            "pre:Main", "critical:Main", "finish:Main", "post:Main,A1,A2",
            "pre:Main,A1,A2", "critical:Main,A1,A2", "finish:Main", "post:Main,B1" }, RecordingLoadAction.log);
        // Releases the loader once both transitions have finished.
        loader.Release();
    }

    [Fact]
    public void CameraCommandsCutLockAndPan()
    {
        var cam = NewCamera();
        var rig = NewRig(cam, null);
        var other = NewRig(cam, null);
        Engine.Build(() => new GameObject("Letterbox").AddComponent<Letterbox>());
        var spot = new GameObject("Spot").transform;
        spot.position = new Vector3(3, 4, 0);

        // Cutting to the spot with size 6 places the camera at (3,4,-50) and sets the orthographic
        // size.
        StaticScriptCommands.CutToCam(rig, true, spot, 6);
        Assert.Equal(new Vector3(3, 4, -50), cam.transform.position);
        Assert.Equal(6f, cam.orthographicSize);
        cam.orthographicSize = 8;
        // A size of 0 leaves the current size, 8, untouched.
        StaticScriptCommands.CutToCam(rig, true, spot, 0);
        Assert.Equal(8f, cam.orthographicSize);

        // Turning the letterbox on makes the given rig current.
        StaticScriptCommands.LetterboxMode(true, other);
        Assert.Same(other, CameraRig.current);
        Assert.True(Letterbox.main.isEnabled);
        // While the letterbox holds the camera, this cut does not take it from the other rig.
        StaticScriptCommands.CutToCam(rig, false, null, 0);
        Assert.Same(other, CameraRig.current);
        // Turning the letterbox off hands the camera to the rig passed in.
        StaticScriptCommands.LetterboxMode(false, rig);
        Assert.Same(rig, CameraRig.current);
        Assert.False(Letterbox.main.isEnabled);

        var pan = new GameObject("EnvironmentCamera").AddComponent<CameraPanning>();
        pan.MaxX = 5;
        var done = false;
        // The pan target of 9 is clamped to MaxX, 5.
        AsyncHelper.StartCoroutine(StaticScriptCommands.PanEnvironmentCameraTo(9), () => done = true);
        Assert.True(Engine.RunUntil(() => done, 2));
        Assert.Equal(5f, pan.transform.position.x);
    }

    [Fact]
    public void PanningFollowsADragWithinItsBoundsUntilDisabled()
    {
        var cam = NewCamera();
        cam.orthographicSize = 5;
        // A 1000-pixel-high screen with size 5 shows 10 world units, hence 100 pixels per unit.
        Screen.SetResolution(1000, 1000, false, 60);
        var pan = cam.gameObject.AddComponent<CameraPanning>();
        pan.PanCamera = cam;
        Engine.Step();

        // 100 pixels are one world unit; a press has to move 10 before it counts as a drag.
        Input.SetMousePosition(new Vector3(500, 500, 0));
        Input.SetMouseButton(0, true);
        Engine.Step();
        // A 5-pixel move stays under the 10-pixel threshold, so nothing pans.
        Input.SetMousePosition(new Vector3(505, 500, 0));
        Engine.Step();
        Assert.False(pan.IsDragging);
        Assert.Equal(0f, cam.transform.position.x);
        // From 505 to 300 is 205 pixels, 2.05 units; the camera moves against the drag, to x 2.05.
        Input.SetMousePosition(new Vector3(300, 500, 0));
        Engine.Step();
        Assert.True(pan.IsDragging);
        Assert.Equal(2.05f, cam.transform.position.x, 3);
        // A drag far past the edge is clamped to the bound at x 10.
        Input.SetMousePosition(new Vector3(-2000, 500, 0));
        Engine.Step();
        Assert.Equal(10f, cam.transform.position.x);

        // Once panning is disabled, further mouse moves neither start a drag nor move the camera.
        StaticScriptCommands.EnablePanning(false);
        Input.SetMousePosition(new Vector3(1000, 500, 0));
        Engine.Step(2);
        Assert.False(pan.IsDragging);
        Assert.Equal(10f, cam.transform.position.x);
    }

    // ---- Environment actions, hints, the water-column puzzle and taps ----

    static GameObject Child(GameObject parent, string name, bool prefab = false)
    {
        var go = prefab ? Engine.NewPrefab(name) : new GameObject(name);
        // The child keeps its local position, rotation and scale under the parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // The "EnvironmentActionButtonCanvas" prefab: a canvas with a button and its label.
    static void RegisterButtonCanvas()
    {
        var prefab = Engine.NewPrefab("EnvironmentActionButtonCanvas");
        var canvas = prefab.AddComponent<EnvironmentActionButtonCanvas>();
        canvas.RectTransform = prefab.AddComponent<RectTransform>();
        canvas.Canvas = prefab.AddComponent<Canvas>();
        var button = Child(prefab, "Button", true);
        canvas.ActionButton = button.AddComponent<Button>();
        canvas.ActionButtonText = Child(button, "Text", true).AddComponent<Text>();
        // Registered so it can be found under this name as a resource.
        Engine.RegisterResource("EnvironmentActionButtonCanvas", prefab);
    }

    static EnvironmentAction NewAction(string text, UnityAction onClick)
    {
        var go = new GameObject("Action");
        var action = go.AddComponent<EnvironmentAction>();
        action.ActionText = text;
        action.ButtonParent = Child(go, "ButtonParent").transform;
        // The child "Line" holds the three-point path the action's line is drawn along.
        Child(go, "Line").AddComponent<EdgeCollider2D>().points = new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(2, 0) };
        action.LineWidthCurve = AnimationCurve.Linear(0, 1, 1, 1);
        action.OnClick.AddListener(onClick);
        return action;
    }

    static Vector3 Scale(EnvironmentAction action) => action.GetComponentInChildren<EnvironmentActionButtonCanvas>().ActionButton.transform.localScale;

    [Fact]
    public void EnvironmentActionShowsOnTheFirstTapAndRunsOnTheSecond()
    {
        // Begins a debug game instance so the action code finds a current instance.
        new RalraniaGameInstance("612781639").DebugBegin();
        RegisterButtonCanvas();
        int clicks = 0, otherClicks = 0;
        EnvironmentAction action = null, other = null;
        EnvironmentInputBlocker blocker = null;
        Engine.Build(() =>
        {
            var blockerObject = new GameObject("Blocker");
            blockerObject.AddComponent<Image>();
            blocker = blockerObject.AddComponent<EnvironmentInputBlocker>();
            action = NewAction("Open the door", () => clicks++);
            other = NewAction("Knock", () => otherClicks++);
        });
        Engine.Step();
        var canvas = action.GetComponentInChildren<EnvironmentActionButtonCanvas>();
        Assert.Equal("Open the door", canvas.ActionButtonText.text);
        // The button starts at zero scale until the action is shown.
        Assert.Equal(Vector3.zero, canvas.ActionButton.transform.localScale);
        var line = action.transform.Find("Line").GetComponent<LineRenderer>();
        // The point count a fully drawn line has: the three collider points smoothed with 20
        // steps.
        int points = CatmullRom.PointsToVectorArray(new List<Vector3> { new Vector3(0, 0), new Vector3(1, 1), new Vector3(2, 0) }, 20).Count;

        other.Show();
        Engine.Run(0.5f);
        // Showing one action hides any other that is showing.
        action.Show();
        Assert.True(action.IsShowing);
        Assert.False(other.IsShowing);
        // The line draws over LineShowTime (1 s).
        Engine.Run(0.5f);
        // Half a second into the one-second draw, the line holds between 35% and 65% of its
        // points.
        Assert.InRange(line.positionCount, points * 0.35f, points * 0.65f);
        Engine.Run(0.6f);
        Assert.Equal(points, line.positionCount);
        Assert.True(line.enabled);
        Assert.Equal(Vector3.one, Scale(action));
        Assert.Equal(Vector3.zero, Scale(other));

        // The second tap blocks input, punches for 1 s, runs OnClick and hides; input opens 1 s later.
        action.Show();
        action.Show();
        Assert.True(blocker.BlockInput);
        Engine.Run(0.9f);
        Assert.Equal(0, clicks);
        Engine.Run(0.2f);
        Assert.Equal(1, clicks);
        Assert.False(action.IsShowing);
        Assert.True(blocker.BlockInput);
        Engine.Run(1f);
        Assert.False(blocker.BlockInput);
        Assert.False(line.enabled);
        Assert.Equal(Vector3.zero, Scale(action));

        // The button runs it too.
        action.Show();
        // A click on the button runs the action as a second tap does.
        ExecuteEvents.Execute(canvas.ActionButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Engine.Run(1.1f);
        Assert.Equal(2, clicks);
        Assert.Equal(0, otherClicks);

        // The script command sets the blocker's state directly.
        StaticScriptCommands.BlockEnvironmentInput(true);
        Assert.True(blocker.BlockInput);
    }

    [Fact]
    public void TheLineComesFromTheChildColliderNotTheActionsOwn()
    {
        new RalraniaGameInstance("612781639").DebugBegin();
        RegisterButtonCanvas();
        EnvironmentAction action = null;
        Engine.Build(() =>
        {
            action = NewAction("Look", () => { });
            action.gameObject.AddComponent<EdgeCollider2D>();
        });
        Engine.Step();
        // The line renderer goes on the child holding the path, not on the action, even when the
        // action has its own collider.
        Assert.Null(action.GetComponent<LineRenderer>());
        Assert.NotNull(action.transform.Find("Line").GetComponent<LineRenderer>());
        Assert.NotNull(action.GetComponent<EdgeCollider2D>());
    }

    /// <summary>
    /// Builds an environment rig with a camera and a hint made of an arrow animator, a message box
    /// and its text.
    /// </summary>
    static RalraniaEnvironmentHintMessage NewEnvironmentRig()
    {
        RalraniaEnvironmentHintMessage hint = null;
        Engine.Build(() =>
        {
            var go = new GameObject("EnvironmentRig");
            var rig = go.AddComponent<RalraniaEnvironmentRig>();
            // The rig's camera field is private, so it is set through reflection.
            Set(rig, "_camera", Child(go, "EnvironmentCamera").AddComponent<Camera>());
            var hintObject = Child(go, "Hint");
            hint = hintObject.AddComponent<RalraniaEnvironmentHintMessage>();
            hint.ArrowAnimation = Child(hintObject, "Arrow").AddComponent<Animator>();
            hint.MessageBox = Child(hintObject, "Box").AddComponent<RectTransform>();
            hint.MessageText = Child(hint.MessageBox.gameObject, "Text").AddComponent<Text>();
        });
        return hint;
    }

    [Fact]
    public void HintCommandsShowAndKeepTheHintAcrossARigReload()
    {
        new RalraniaGameInstance("612781639").DebugBegin();
        var hint = NewEnvironmentRig();
        Assert.False(hint.gameObject.activeSelf);
        Assert.False(RalraniaEnvironmentRig.Instance.IsCameraEnabled);

        StaticScriptCommands.ShowEnvironmentHint("Look under the bed");
        Engine.Run(0.3f);
        Assert.True(hint.gameObject.activeSelf);
        Assert.Equal("Look under the bed", hint.MessageText.text);
        Assert.Equal(Vector3.one, hint.MessageBox.localScale);
        Assert.Contains("ShowHint", hint.ArrowAnimation.firedTriggers);
        // The shown hint is also stored on the current instance.
        Assert.Equal("Look under the bed", RalraniaGameInstance.current.savedEnvironmentHint);

        Object.Destroy(RalraniaEnvironmentRig.Instance.gameObject);
        Engine.Step();
        // A rebuilt rig shows the stored hint again.
        hint = NewEnvironmentRig();
        Engine.Run(0.3f);
        Assert.True(hint.gameObject.activeSelf);
        Assert.Equal("Look under the bed", hint.MessageText.text);

        // Hidden and shown again, the hint grows from nothing; shown during the hide, it stays up.
        StaticScriptCommands.HideEnvironmentHint();
        Engine.Run(0.3f);
        StaticScriptCommands.ShowEnvironmentHint("Try the door");
        Assert.Equal(Vector3.zero, hint.MessageBox.localScale);
        Engine.Run(0.3f);
        StaticScriptCommands.HideEnvironmentHint();
        Engine.Run(0.1f);
        StaticScriptCommands.ShowEnvironmentHint("Look under the bed");
        Engine.Run(0.3f);
        Assert.True(hint.gameObject.activeSelf);
        Assert.Equal(Vector3.one, hint.MessageBox.localScale);

        StaticScriptCommands.HideEnvironmentHint();
        Engine.Run(0.3f);
        Assert.False(hint.gameObject.activeSelf);
        // Hiding clears the stored hint, so a rebuilt rig starts hidden.
        Assert.Equal("", RalraniaGameInstance.current.savedEnvironmentHint);
        Object.Destroy(RalraniaEnvironmentRig.Instance.gameObject);
        Engine.Step();
        Assert.False(NewEnvironmentRig().gameObject.activeSelf);
    }

    /// <summary>
    /// The JSON form of an object reference, by instance ID, that FromJsonOverwrite accepts for
    /// object fields.
    /// </summary>
    static string Ref(Object o) => "{\"instanceID\":" + o.GetInstanceID() + "}";

    [Fact]
    public void WaterColumnRunsItsDraftOnTheCorrectAnswer()
    {
        new RalraniaGameInstance("612781639").DebugBegin();
        var bank = ScriptableObject.CreateInstance<GameVariableBank>();
        var pack = ScriptableObject.CreateInstance<DialoguePackage>();
        var draft = ScriptableObject.CreateInstance<NightDraft>();
        draft.name = "rising water";
        // The draft gets the bank and package by reference and one serialized endpoint, id 1,
        // named "filled", whose name shows in the end log line.
        JsonUtility.FromJsonOverwrite("{\"_variableBank\":" + Ref(bank) + ",\"_dialogPack\":" + Ref(pack) + ",\"_serializedScriptObjects\":[\"{\\\"__type\\\":\\\""
            + typeof(NightDraftEndpoint).FullName + "\\\",\\\"__data\\\":{\\\"_id\\\":1,\\\"name\\\":\\\"filled\\\"}}\"]}", draft);
        WaterColumnManager column = null;
        var toggles = new List<Toggle>();
        GameObject water = null, togglesParent = null;
        Engine.Build(() =>
        {
            var go = new GameObject("Column");
            var group = go.AddComponent<ToggleGroup>();
            column = go.AddComponent<WaterColumnManager>();
            togglesParent = Child(go, "Toggles");
            for (int i = 0; i < 3; i++)
            {
                var toggle = Child(togglesParent, "Toggle" + i).AddComponent<Toggle>();
                toggle.group = group;
                // Every change of a toggle asks the column to check the current answer.
                toggle.onValueChanged.AddListener(on => column.ToggleCheck());
                toggles.Add(toggle);
            }
            column.parentOBJ = togglesParent;
            water = Child(go, "Water");
            water.SetActive(false);
            var player = Child(go, "Player").AddComponent<RalraniaNightDraftPlayerBehaviour>();
            player.draft = draft;
            column.SetColumnDraftPlayer(player);
            var anim = go.AddComponent<Animator>();
            anim.enabled = false;
            column.SetAnimController(anim);
            column.SetWaterObject(water);
            // With answer 2, the second toggle (index 1) is the one expected to run the draft.
            column.SetCorrectAnswer(2);
        });
        Engine.Step();

        toggles[0].isOn = true;
        // A wrong choice neither shows the water nor runs the draft, even after two seconds.
        Engine.Run(2);
        Assert.False(water.activeSelf);
        Assert.DoesNotContain(_log, l => l.Contains("ended with endpoint"));

        toggles[1].isOn = true;
        Engine.Step();
        // Choosing the right toggle locks all of them for the next frame.
        Assert.All(toggles, t => Assert.False(t.interactable));
        Engine.Run(1.6f);
        // About 1.6 seconds later the draft has ended, the water shows, the toggles are hidden and
        // reset, and the animator is on.
        Assert.Contains("Log: Draft player Player ended with endpoint filled", _log);
        Assert.True(water.activeSelf);
        Assert.False(togglesParent.activeSelf);
        Assert.All(toggles, t => Assert.True(t.interactable && !t.isOn));
        Assert.True(column.GetComponent<Animator>().enabled);
    }

    // A tap as the event system delivers it: to the nearest enabled collider under the point.
    static void Tap(Vector2 point)
    {
        // The point must overlap a collider; the hit object receives the click.
        var hit = Physics2D.OverlapPoint(point);
        var data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = hit.gameObject, worldPosition = point } };
        ExecuteEvents.Execute(hit.gameObject, data, ExecuteEvents.pointerClickHandler);
    }

    [Fact]
    public void TapableAnswersOneTapUntilActivatedAndMissesGoToTheCatcher()
    {
        var glintPrefab = Engine.NewPrefab("GlintPrefab");
        glintPrefab.AddComponent<Animator>();
        glintPrefab.AddComponent<Glint>();
        Engine.RegisterResource("GlintPrefab", glintPrefab);
        var particles = Engine.NewPrefab("Sparks").AddComponent<ParticleSystem>();
        particles.loop = false;
        // One play lasts 0.2 s and each particle 0.3 s, so the sparks are gone well within 0.6 s.
        particles.duration = 0.2f;
        particles.startLifetime = 0.3f;
        int taps = 0;
        Tapable tapable = null;
        Engine.Build(() =>
        {
            var catcher = new GameObject("Catcher");
            // The catcher lies behind the drawer at z 10 and covers a 100 by 100 area, so taps the
            // drawer ignores reach it.
            catcher.transform.position = new Vector3(0, 0, 10);
            catcher.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
            var catching = catcher.AddComponent<InvalidTapCatcher>();
            catching.ParticlePrefab = particles;
            catching.ParticleZDepth = -1;
            tapable = new GameObject("Drawer").AddComponent<Tapable>();
            tapable.OnEnded.AddListener(() => taps++);
        });
        Engine.Step();
        // A tapable with a glint gets a Glint child made from the registered prefab.
        Assert.NotNull(tapable.GetComponentInChildren<Glint>());

        // The first tap reaches the drawer, runs OnEnded and makes no sparks.
        Tap(Vector2.zero);
        Assert.Equal(1, taps);
        Assert.Null(Object.FindObjectOfType<ParticleSystem>());
        Engine.Step();
        Assert.Null(tapable.GetComponentInChildren<Glint>());

        // Once tapped, the drawer passes the tap to the catcher, which spawns sparks at z -1 from
        // ParticleZDepth.
        Tap(Vector2.zero);
        Assert.Equal(1, taps);
        var spark = Object.FindObjectOfType<ParticleSystem>();
        Assert.True(spark.isPlaying);
        Assert.Equal(new Vector3(0, 0, -1), spark.transform.position);
        Engine.Run(0.6f);
        Assert.Null(Object.FindObjectOfType<ParticleSystem>());

        // Activating again restores the glint and makes the drawer answer one more tap.
        tapable.ActivateTapable();
        Assert.NotNull(tapable.GetComponentInChildren<Glint>());
        Tap(Vector2.zero);
        Assert.Equal(2, taps);

        // The tap controller: a press released on the next tapable cancels, so a new press selects again,
        // with the mouse as with a finger.
        var cam = NewCamera();
        cam.tag = "MainCamera";
        Tapable lid = null, box = null;
        TapController controller = null;
        Engine.Build(() =>
        {
            lid = new GameObject("Lid").AddComponent<Tapable>();
            box = new GameObject("Box").AddComponent<Tapable>();
            lid.ShowGlint = box.ShowGlint = false;
            lid.transform.position = new Vector3(2, 0, 0);
            box.transform.position = new Vector3(3, 0, 0);
            controller = new GameObject("Taps").AddComponent<TapController>();
            controller.cameraInput = controller.gameObject.AddComponent<CameraPanning>();
            controller.cameraInput.IsPanningEnabled = false;
        });
        // The controller's selected tapable is private, so it is read through reflection.
        var selected = typeof(TapController).GetField("selected", All);
        void Mouse(float x, bool held) { Input.SetMousePosition(cam.WorldToScreenPoint(new Vector3(x, 0, 0))); Input.SetMouseButton(0, held); Engine.Step(); }
        void Finger(float x, TouchPhase phase) { Input.SetTouches(new Touch { position = cam.WorldToScreenPoint(new Vector3(x, 0, 0)), phase = phase }); Engine.Step(); }
        // A press on the lid released over the box selects nothing; the next press and release on
        // the box selects it and then clears it.
        Mouse(2, true);
        Mouse(3, true);
        Mouse(3, false);
        Mouse(3, true);
        Assert.Same(box, selected.GetValue(controller));
        Mouse(3, false);
        Assert.Null(selected.GetValue(controller));
        // The same press, move and release with a finger leave nothing selected.
        Finger(2, TouchPhase.Began);
        Finger(3, TouchPhase.Moved);
        Finger(3, TouchPhase.Ended);
        Assert.Null(selected.GetValue(controller));
    }

    [Fact]
    public void ADragSwallowsTheClickThatEndsIt()
    {
        new RalraniaGameInstance("612781639").DebugBegin();
        RegisterButtonCanvas();
        int taps = 0;
        Tapable tapable = null;
        InvalidTapCatcher catcher = null;
        EnvironmentAction action = null;
        Engine.Build(() =>
        {
            catcher = new GameObject("Catcher").AddComponent<InvalidTapCatcher>();
            catcher.ParticlePrefab = Engine.NewPrefab("Sparks").AddComponent<ParticleSystem>();
            tapable = new GameObject("Drawer").AddComponent<Tapable>();
            tapable.ShowGlint = false;
            tapable.OnEnded.AddListener(() => taps++);
            action = NewAction("Open", () => { });
        });
        Engine.Step();
        var data = new PointerEventData(EventSystem.current);

        action.Show();
        // Beginning a drag hides the showing action and marks the next click as the end of the
        // drag.
        tapable.OnBeginDrag(data);
        Assert.False(action.IsShowing);
        // That click is swallowed without ending the tapable, and its collider stays enabled, so
        // the next click counts.
        tapable.OnPointerClick(data);
        Assert.Equal(0, taps);
        Assert.True(tapable.GetComponent<Collider2D>().enabled);
        tapable.OnPointerClick(data);
        Assert.Equal(1, taps);

        action.Show();
        // A drag on the catcher likewise hides the action and swallows one click before sparks
        // appear.
        catcher.OnDrag(data);
        Assert.False(action.IsShowing);
        catcher.OnPointerClick(data);
        Assert.Null(Object.FindObjectOfType<ParticleSystem>());
        catcher.OnPointerClick(data);
        Assert.NotNull(Object.FindObjectOfType<ParticleSystem>());
    }

    [Fact]
    public void ATapableStartsDisabledWhenItsVariableCheckPasses()
    {
        new RalraniaGameInstance("612781639").DebugBegin();
        var opened = ScriptableObject.CreateInstance<BooleanGameVariable>();
        var bank = ScriptableObject.CreateInstance<GameVariableBank>();
        // A bank saved under "ch2" holds one entry, "ch2opened", referring to the boolean
        // variable.
        JsonUtility.FromJsonOverwrite("{\"_saveKey\":\"ch2\",\"_entries\":[{\"_id\":\"ch2opened\",\"variable\":" + Ref(opened) + "}]}", bank);
        GameInstance.current.variables.SetState(bank, "ch2opened", true);
        Tapable whenTrue = null, whenFalse = null;
        Engine.Build(() =>
        {
            foreach (var forFalse in new[] { false, true })
            {
                var tapable = new GameObject("Drawer").AddComponent<Tapable>();
                tapable.ShowGlint = false;
                tapable.checkVarBank = bank;
                tapable.checkVar = opened;
                tapable.checkForFalseInstead = forFalse;
                if (forFalse) whenFalse = tapable; else whenTrue = tapable;
            }
        });
        Engine.Step();
        // The variable is true, so the tapable checking for true starts with its collider
        // disabled, and the one checking for false stays enabled.
        Assert.False(whenTrue.GetComponent<Collider2D>().enabled);
        Assert.True(whenFalse.GetComponent<Collider2D>().enabled);
    }
}
