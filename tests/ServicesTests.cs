/*
 * Tests the services scene: the FPS counter and its overlay, how the frame-rate service renders
 * the two mirror cameras, and the rule that the service may exist only once. It also tests remote
 * file path classification, the per-scenery and per-vegetation settings assets, and the editor
 * camera service. Scene tests start with Start, which resets the engine and builds the scene.
 * Engine.DeltaTime sets the simulated frame time, which lets the tests slow the frame rate. Camera
 * activity is measured by comparing RenderCount before and after a run of frames.
 */
using System;
using System.Linq;
using Example;
using Host;
using TellaDor.Services;
using TellaDor.Services.AWSCamera;
using TellaDor.Services.EnvironmentService;
using TellaDor.Services.FrameRateService;
using TellaDor.Services.RemoteFile;
using TellaDor.Services.SceneryService;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    private static ServicesScene Start()
    {
        Engine.Reset();
        return ServicesScene.Build(null);
    }

    private static string Overlay(string suffix)
    {
        // Matches a label ending in a space plus the suffix, so "Max" finds "52 Max". It returns
        // null when nothing is drawn, which is how the hidden overlay is detected.
        return GUILayout.Drawn.FirstOrDefault(l => l.EndsWith(" " + suffix));
    }

    private static int[] Renders(params Camera[] cameras)
    {
        return cameras.Select(c => c.RenderCount).ToArray();
    }

    /// <summary>Which of the cameras rendered during the next frames.</summary>
    private static bool[] RenderedDuring(int frames, params Camera[] cameras)
    {
        int[] before = Renders(cameras);
        Engine.RunFrames(frames);
        // A camera counts as rendered when its count grew over the frames; the result keeps the
        // order of the cameras passed in.
        return Renders(cameras).Select((count, i) => count > before[i]).ToArray();
    }

    [Fact]
    public void FpsCounter_ReadsPerHalfSecond_KeepsMinMaxAverage_OverlayToggledByAction458()
    {
        ServicesScene scene = Start();
        // The first window also counts the frame the counter started in: 26 frames, 52 FPS.
        Engine.RunSeconds(1.1f);
        // The second half-second window has 25 frames, so the current reading is 50.
        Assert.Equal(50, scene.FpsCounter.CurrentFps);

        // The press takes effect on the next frame, so one frame runs before the overlay labels
        // are read.
        scene.Input.Press(InputService.FPSCounter);
        Engine.RunFrame();
        // There are two readings, 52 and 50, which give min 50, max 52 and average (52 + 50) / 2 =
        // 51.
        Assert.Equal(new[] { "50 FPS", "50 Min", "52 Max", "51 Average" }, GUILayout.Drawn.ToArray());

        // The rate falls: each reading is a new minimum while the maximum stays the first one.
        Engine.DeltaTime = 0.04f;
        Engine.RunSeconds(2f);
        Assert.InRange(scene.FpsCounter.CurrentFps, 24, 26);
        Assert.Equal("52 Max", Overlay("Max"));
        Assert.InRange(int.Parse(Overlay("Min").Split(' ')[0]), 24, 26);
        float average = float.Parse(Overlay("Average").Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);
        // The average mixes the early readings near 50 with the new ones near 25, so it lies
        // strictly between them.
        Assert.InRange(average, 26f, 49f);

        scene.Input.Press(InputService.FPSCounter);
        Engine.RunFrame();
        Assert.Null(Overlay("FPS"));
    }

    [Fact]
    public void Mirrors_RenderByFrameRate_BothAt50Fps_OnlyHighAt25Fps()
    {
        ServicesScene scene = Start();
        // The high mirror camera starts disabled, yet the later checks show that it is rendered.
        Assert.False(scene.MirrorHigh.enabled);
        Engine.RunSeconds(1f);
        // At the default frame time, both mirrors render within ten frames.
        Assert.Equal(new[] { true, true }, RenderedDuring(10, scene.MirrorHigh, scene.MirrorLow));

        Engine.DeltaTime = 0.04f;
        Engine.RunSeconds(1f);
        // At 25 FPS, only the high mirror renders during the ten frames.
        Assert.Equal(new[] { true, false }, RenderedDuring(10, scene.MirrorHigh, scene.MirrorLow));
    }

    [Fact]
    public void Mirrors_FullRefreshOnceAfterCargoLoadOrEnvironmentChange()
    {
        ServicesScene scene = Start();
        // At 25 FPS the low mirror is not rendered on its own, so its count stays fixed unless a
        // refresh happens.
        Engine.DeltaTime = 0.04f;
        Engine.RunSeconds(1.5f);
        int low = scene.MirrorLow.RenderCount;

        // A cargo load causes exactly one low-mirror render, after 0.9 s but by 1.4 s.
        scene.Cargo.SetLoad(1200f);
        Engine.RunSeconds(0.9f);
        Assert.Equal(low, scene.MirrorLow.RenderCount);
        Engine.RunSeconds(0.5f);
        Assert.Equal(low + 1, scene.MirrorLow.RenderCount);

        // An environment change causes one more refresh of the low mirror within 1.5 s.
        scene.Environment.Configure(new EnvironmentConfiguration("fog"));
        Engine.RunSeconds(1.5f);
        Assert.Equal(low + 2, scene.MirrorLow.RenderCount);
    }

    [Fact]
    public void Mirrors_DisableEnable_AndFinalizeEndsTheLoopAndTheRefresh()
    {
        ServicesScene scene = Start();
        Engine.RunSeconds(1f);

        scene.FrameRate.EnableCameras(false);
        // One frame runs after disabling, before the measured frames begin.
        Engine.RunFrame();
        Assert.Equal(new[] { false, false }, RenderedDuring(10, scene.MirrorHigh, scene.MirrorLow));
        scene.FrameRate.EnableCameras(true);
        Assert.Equal(new[] { true, true }, RenderedDuring(10, scene.MirrorHigh, scene.MirrorLow));

        // After FinalizeInScene, neither the cargo change nor the environment change brings back
        // any rendering over 100 frames.
        scene.FrameRate.FinalizeInScene();
        scene.Cargo.SetLoad(500f);
        scene.Environment.Configure(new EnvironmentConfiguration("night"));
        Assert.Equal(new[] { false, false }, RenderedDuring(100, scene.MirrorHigh, scene.MirrorLow));
    }

    [Fact]
    public void FrameRateService_SecondInstance_FailsAlreadyInstanced()
    {
        ServicesScene scene = Start();
        // The second service gets the same counter setup, setting and injection as the scene's
        // own, so only the existing instance can make it fail.
        var other = new GameObject("FrameRateService 2");
        var second = other.AddComponent<FrameRateService>();
        second.FpsCounter = other.AddComponent<FPSCounter>();
        second.FrameRateSetting = scene.FrameRate.FrameRateSetting;
        scene.Container.Inject(second);
        Failures? failure = null;
        second.OnServiceFailed += (service, f, code, message) => failure = f;

        // Initializing the second instance reports ALREADY_INSTANCED and leaves it not ready,
        // while the first stays ready.
        second.InitializeInScene(new ExerciseConfiguration());

        Assert.Equal(Failures.ALREADY_INSTANCED, failure);
        Assert.False(second.IsServiceReady);
        Assert.True(scene.FrameRate.IsServiceReady);
    }

    [Fact]
    public void RemoteFileDownloadPaths_ClassifiesReplayAndTelemetryPaths()
    {
        var paths = new RemoteFileDownloadPaths();
        // Paths are classified by file name. "replay_12.dat" becomes the replay path,
        // "telemetry_12.csv" the telemetry path, and "Info.txt" neither.
        paths.AddPath("C:/Temp/replay_12.dat");
        paths.AddPath("C:/Temp/Info.txt");
        paths.AddPath("C:/Temp/telemetry_12.csv");
        Assert.Equal("C:/Temp/replay_12.dat", paths.ReplayPath);
        Assert.Equal("C:/Temp/telemetry_12.csv", paths.TelemetryPath);

        // A name that contains both words sets both paths, replacing the earlier ones.
        paths.AddPath("replay_telemetry_13.zip");
        Assert.Equal("replay_telemetry_13.zip", paths.ReplayPath);
        Assert.Equal("replay_telemetry_13.zip", paths.TelemetryPath);
    }

    [Fact]
    public void ScenesDataSetting_HoldsSettingsPerSceneryAndLocalization()
    {
        Engine.Reset();
        var data = ScriptableObject.CreateInstance<ScenesDataSetting>();
        // A new asset already holds one entry for every pair of scenery and localization.
        int pairs = Enum.GetValues(typeof(SceneryParams.TScenery)).Length * Enum.GetValues(typeof(SceneryParams.TLocalization)).Length;
        Assert.Equal(pairs, data.Setting.Count);

        var key = new ScenesDataKey(SceneryParams.TScenery.HIGHWAY, SceneryParams.TLocalization.NORTH);
        var basic = ScriptableObject.CreateInstance<BasicScenerySetting>();
        var vegetation = ScriptableObject.CreateInstance<VegetationSetting>();
        data.Setting[key].VegetationSetting = vegetation;
        data.Setting[key].BasicScenerySetting = basic;
        Assert.Same(vegetation, data.GetSetting<VegetationSetting>("HIGHWAY", "NORTH"));
        // Asking for ScenerySetting returns the BasicScenerySetting, so the requested type can be
        // a base of the stored field.
        Assert.Same(basic, data.GetSetting<ScenerySetting>("HIGHWAY", "NORTH"));
        Assert.Null(data.GetSetting<VegetationSetting>("HIGHWAY", "SOUTH"));

        // Remove drops one pair. Adding it twice brings the count back only to the full number of
        // pairs, and the re-added entry starts empty.
        data.Remove(SceneryParams.TScenery.HIGHWAY, SceneryParams.TLocalization.NORTH);
        Assert.Equal(pairs - 1, data.Setting.Count);
        Assert.Null(data.GetSetting<VegetationSetting>("HIGHWAY", "NORTH"));
        data.Add(SceneryParams.TScenery.HIGHWAY, SceneryParams.TLocalization.NORTH);
        data.Add(SceneryParams.TScenery.HIGHWAY, SceneryParams.TLocalization.NORTH);
        Assert.Equal(pairs, data.Setting.Count);
        Assert.Null(data.GetSetting<VegetationSetting>("HIGHWAY", "NORTH"));
    }

    [Fact]
    public void ScenesDataSetting_GetSetting_TypeNoFieldHoldsIsNull_UnknownNameThrows()
    {
        Engine.Reset();
        var data = ScriptableObject.CreateInstance<ScenesDataSetting>();
        data.Setting[new ScenesDataKey()].BasicScenerySetting = ScriptableObject.CreateInstance<BasicScenerySetting>();
        // A type that no field of the entry holds gives null rather than throwing.
        Assert.Null(data.GetSetting<FrameRateSetting>("DEFAULT", "DEFAULT"));
        // Unknown names throw ArgumentException, and so does a name in the wrong case, such as
        // "default".
        Assert.Throws<ArgumentException>(() => data.GetSetting<BasicScenerySetting>("ATLANTIS", "DEFAULT"));
        Assert.Throws<ArgumentException>(() => data.GetSetting<BasicScenerySetting>("DEFAULT", "default"));
    }

    [Fact]
    public void VegetationSetting_ValuePerIntensity()
    {
        Engine.Reset();
        var setting = ScriptableObject.CreateInstance<VegetationSetting>();
        // There is one entry per intensity, and every entry starts at 0.
        Assert.Equal(Enum.GetValues(typeof(EnvironmentParams.TIntensity)).Length, setting.Setting.Count);
        Assert.All(setting.Setting.Values, value => Assert.Equal(0f, value));

        // A freshly built key finds the stored value, so keys are compared by intensity, not by
        // reference.
        setting.Setting[new VegetationSetting.VegetationKey(EnvironmentParams.TIntensity.MEDIUM)] = 0.6f;
        Assert.Equal(0.6f, setting.Setting[new VegetationSetting.VegetationKey(EnvironmentParams.TIntensity.MEDIUM)]);
        Assert.Equal(0f, setting.Setting[new VegetationSetting.VegetationKey(EnvironmentParams.TIntensity.LOW)]);
    }

    [Fact]
    public void EditorCamera_CreatedOnSceneStart_FsmStarted_Moves()
    {
        ServicesScene scene = Start();
        TrainingManagerEditorCameraService editor = scene.EditorCamera;
        Assert.True(editor.IsServiceReady);
        GameObject camera = editor.MainCamera.gameObject;
        Assert.Same(camera.GetComponent<Camera>(), editor.GetCamera());
        Assert.NotNull(camera.GetComponent<FlyCamera>());
        Assert.NotNull(camera.GetComponent<OrthoCamera>());
        // The camera's state machine has received exactly one event, "Start".
        Assert.Equal(new[] { "Start" }, camera.GetComponent<PlayMakerFSM>().ReceivedEvents);

        editor.UpdateCameraPosition(new Vector3(3f, 40f, 7f));
        Assert.Equal(new Vector3(3f, 40f, 7f), editor.MainCamera.position);
    }

    [Fact]
    public void EditorCamera_ToggleLayerTwiceRestoresMask_ToggleVegetationTwiceRestoresCamera()
    {
        ServicesScene scene = Start();
        TrainingManagerEditorCameraService editor = scene.EditorCamera;
        int mask = editor.GetCamera().cullingMask;

        editor.ToggleCameraLayer("Water");
        // Water is Unity's built-in layer 4, so each toggle flips bit 1 << 4, and a second toggle
        // restores the mask.
        Assert.Equal(mask ^ (1 << 4), editor.GetCamera().cullingMask);
        editor.ToggleCameraLayer("Water");
        Assert.Equal(mask, editor.GetCamera().cullingMask);

        // ToggleVegetation removes the editor camera from the vegetation cameras, and a second
        // call adds it back.
        editor.ToggleVegetation();
        Assert.DoesNotContain(editor.GetCamera(), scene.Vegetation.Cameras);
        editor.ToggleVegetation();
        Assert.Contains(editor.GetCamera(), scene.Vegetation.Cameras);
    }
}
