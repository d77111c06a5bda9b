using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using VelveZo.CameraRig;
using VelveZo.Splines;
using VelveZo.ZoneManagement;
using Xunit;

public class CameraTests : EngineTest
{
    public CameraTests()
    {
        CameraRig.LockCamera(false);
    }

    static void Near(Vector3 expected, Vector3 actual, float eps = 1e-3f)
    {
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

        rig.TransitionTo();
        Assert.Same(rig, CameraRig.current);
        Assert.Same(rig.transform, cam.transform.parent);

        // Spline (0,0,0.5), offset (1,0,0.5), parallax x2 from the centre (2,0,1); the velocity node
        // eases the camera there from where it was.
        Engine.Step();
        float x = cam.transform.position.x;
        Assert.InRange(x, 0.001f, 0.5f);
        Engine.Run(15);
        Near(new Vector3(2, 0, 1), cam.transform.position);
        Assert.Equal(90f, cam.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void CutToAtPlacesTheCameraAndTakesZAsOrthographicSize()
    {
        var perspective = NewCamera(false);
        var rig = NewRig(perspective, null);
        rig.CutToAt(new Vector3(1, 2, 3));
        Assert.Equal(new Vector3(1, 2, 3), perspective.transform.position);

        var cam = NewCamera();
        rig = NewRig(cam, null, new CameraNodeOffset());
        rig.CutToAt(new Vector3(1, 2, 4));
        Assert.Equal(new Vector3(1, 2, -50), cam.transform.position);
        Assert.Equal(4f, cam.orthographicSize);
        Engine.Step(3);
        Assert.Equal(new Vector3(1, 2, -50), cam.transform.position);
    }

    [Fact]
    public void LockBlocksCutsUntilASceneLoads()
    {
        var cam = NewCamera(false);
        var rig = NewRig(cam, null);
        CameraRig.LockCamera(true);
        rig.CutToAt(new Vector3(5, 0, 0));
        rig.TransitionTo();
        rig.CutTo();
        Assert.Null(cam.transform.parent);
        Assert.Equal(Vector3.zero, cam.transform.position);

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
        Assert.True(velocity.x > 0);

        var b = NewRig(cam, null, new CameraNodeOffset { offset = new Vector3(0, 3, 0) }, new CameraNodeVelocity());
        b.TransitionTo();
        Assert.Equal(pose, b.camPosition);
        Assert.Equal(velocity, b.velocity);

        // b chases upward but keeps some of a's sideways speed; a no longer updates.
        Engine.Step();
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
        Near(new Vector3(0, 2, 0), cam.transform.position);
    }

    [Fact]
    public void SplineBuiltWithAddUAndAddVSamplesItsNodesAndCurves()
    {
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
        Near(new Vector3(11.5f, 0, 0), spline.Sample(new Vector2(0.5f, 0)));
        Near(new Vector3(10, 0, 0.5f), spline.Sample(new Vector2(0, 0.5f)));
        Near(new Vector3(16, 0, 0), spline.Sample(new Vector2(2, 0)));
        Near(new Vector3(10, 0, 0) + far, spline.Sample(new Vector2(5, 5)));
    }

    [Fact]
    public void MapperMapsGridPositionsAcrossEverySegment()
    {
        var mapper = NewSplineAndMapper(new[] { 0f, 3f, 6f }, new[] { 0f, 10f, 20f });
        mapper.transform.position = new Vector3(0, 0, 100);

        Assert.Equal(new Vector2(0.5f, 0.5f), mapper.GetPositionOnGrid(new Vector3(1.5f, 0, 105)));
        Assert.Equal(new Vector2(1.5f, 1.5f), mapper.GetPositionOnGrid(new Vector3(4.5f, 0, 115)));
        Assert.Equal(new Vector2(2, 2), mapper.GetPositionOnGrid(new Vector3(9, 0, 130)));
        Assert.Equal(new Vector2(0, 0), mapper.GetPositionOnGrid(new Vector3(-1, 0, 0)));

        mapper.uMapped = new List<float> { 0 };
        Assert.Equal(0f, mapper.GetPositionOnGrid(new Vector3(4, 0, 100)).x);
    }

    class RecordingLoadAction : LoadAction
    {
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
        Assert.Equal("A1A2", loader.currentZone);

        loader.TransitionToZone(NewZone("B1"), seq, results.Add);
        Assert.True(Engine.RunUntil(() => results.Count == 2, 2));
        Assert.Equal("B1", loader.currentZone);
        Assert.Equal(new[] { true, true }, results);
        // Scene loads are started, not awaited; the old zone is unloaded after the preload actions.
        Assert.Equal(new[] {
            "pre:Main", "critical:Main", "finish:Main", "post:Main,A1,A2",
            "pre:Main,A1,A2", "critical:Main,A1,A2", "finish:Main", "post:Main,B1" }, RecordingLoadAction.log);
        loader.Release();
    }
}
