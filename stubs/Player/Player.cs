// The host's part of the start (Unity loads the first scene and runs the frame loop): builds the first scene,
// "GameManager", with the objects the boot path looks up and their serialized fields as the scene sets them, steps
// frames in time, at the frame rate the game asks for, and stops on Application.Quit or after the seconds given on
// the command line (default 10).
// Unless S3_ROOT_URL is set, the bundle buckets are read from the AssetBundles folder shipped beside the program.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using VelveZo.Core.GameInstancing;

public static class Player
{
    static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
        if (Environment.GetEnvironmentVariable("S3_ROOT_URL") == null)
            Environment.SetEnvironmentVariable("S3_ROOT_URL", new Uri(Path.Combine(AppContext.BaseDirectory, "AssetBundles") + "/").AbsoluteUri);
        Start();
        RunInTime(seconds);
        Debug.Log(Engine.QuitRequested ? "Player: the game quit." : "Player: stopped after " + seconds + " s.");
    }

    // As a host does: one frame each 1/Application.targetFrameRate s of the wall clock (Unity's 30 while unset),
    // each advancing the game's clock by the real time since the last one.
    static void RunInTime(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        double last = 0;
        while (!Engine.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
        {
            double wait = last + 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30) - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            double now = clock.Elapsed.TotalSeconds;
            Engine.FrameTime = (float)(now - last);
            last = now;
            Engine.Step();
        }
    }

    // Registers the first scene as build index 0 and loads it on the next frame.
    public static void Start()
    {
        Engine.BuildScenes.Add("GameManager");
        Engine.RegisterScene("GameManager", scene => BuildFirstScene());
        SceneManager.LoadScene(0);
    }

    // The first scene's objects, in the scene's order.
    static void BuildFirstScene()
    {
        JsonUtility.FromJsonOverwrite(@"{
            ""_s3AccountInformation"": { ""_bucketName"": ""Deploy"", ""_regionEndpoint"": ""USWest1"" },
            ""_cognitoAccountInformation"": { ""_identityPoolId"": ""us-west-2:00000000-0000-0000-0000-000000000000"", ""_regionEndpoint"": ""USWest2"" },
            ""_useAutomaticRegionDetection"": false }",
            new GameObject("AssetBundleInitializer").AddComponent<AssetBundleInitializer>());
        JsonUtility.FromJsonOverwrite(@"{ ""EpisodeListBundle"": { ""_assetBundleName"": ""episodes"", ""_assetName"": ""EpisodeList"" } }",
            new GameObject("MainEpisodeList").AddComponent<MainEpisodeList>());
        JsonUtility.FromJsonOverwrite(@"{ ""_gameControllerType"": ""RalraniaGameController"",
            ""_productDatabaseBundle"": { ""_assetBundleName"": ""products"", ""_assetName"": ""RalraniaProductDatabase"" } }",
            new GameObject("GameManager").AddComponent<GameManager>());
    }
}
