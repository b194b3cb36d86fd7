using System.IO;
using Host;
using TellaDor.Factories;
using TellaDor.Services;
using TellaDor.Services.AWSCamera;
using TellaDor.Services.EnvironmentService;
using TellaDor.Services.FrameRateService;
using TellaDor.Services.RemoteFile;
using TellaDor.Services.SceneryService;
using TellaDor.Services.VR;
using UnityEngine;
using Zenject;

namespace Example
{
    /// <summary>
    /// The services' part of the scene: the host's input, environment, vehicle with cargo, VR and
    /// vegetation services, the frame-rate service with its FPS counter and two rearview mirrors
    /// (HIGH and LOW), the editor camera, and the scenery data of the scene. Build binds them in a
    /// container, injects them and starts the scene services, as the scene's start does. With a log,
    /// the host's user drives the jobs and prints what they do (see ServicesHost).
    /// </summary>
    public class ServicesScene
    {
        public DiContainer Container;
        public InputService Input;
        public EnvironmentService Environment;
        public Cargo Cargo;
        public VegetationService Vegetation;
        public FrameRateService FrameRate;
        public FPSCounter FpsCounter;
        public Camera MirrorHigh;
        public Camera MirrorLow;
        public TrainingManagerEditorCameraService EditorCamera;
        public ScenesDataSetting ScenesData;

        /// <summary>
        /// Binds the editor camera service with what it is made with: the vegetation renderer, the
        /// configuration and the logic camera factory.
        /// </summary>
        public static void BindEditorCamera(DiContainer container, VegetationService vegetation)
        {
            container.Bind<IVegetationService>().FromInstance(vegetation);
            container.Bind<TellaDor.Configuration.IConfiguration>().FromInstance(new SimulatorConfiguration());
            container.Bind<IFactory<LogicCameraSetting, CamParams, ILogicCamera>>().To<LogicCameraFactory>().AsSingle();
            container.BindInterfacesAndSelfTo<TrainingManagerEditorCameraService>().AsSingle();
        }

        public static ServicesScene Build(TextWriter log)
        {
            var scene = new ServicesScene();
            var container = scene.Container = new DiContainer();
            container.Bind<IInputService>().FromInstance(scene.Input = new InputService());
            container.Bind<IEnvironmentService>().FromInstance(scene.Environment = new EnvironmentService());
            container.Bind<IVehicleService>().FromInstance(new VehicleService(new HostVehicle(scene.Cargo = new Cargo())));
            container.Bind<IGlobalVRService>().FromInstance(new GlobalVRService());
            BindEditorCamera(container, scene.Vegetation = new VegetationService());

            // The frame-rate service's object, with its counter and setting wired as in the inspector.
            var services = new GameObject("FrameRateService");
            scene.FpsCounter = services.AddComponent<FPSCounter>();
            scene.FrameRate = services.AddComponent<FrameRateService>();
            scene.FrameRate.FpsCounter = scene.FpsCounter;
            scene.FrameRate.FrameRateSetting = ScriptableObject.CreateInstance<FrameRateSetting>();
            container.Inject(scene.FrameRate);
            scene.EditorCamera = container.Resolve<TrainingManagerEditorCameraService>();

            // The start: every scene service is initialized once the scene is installed.
            var exercise = new ExerciseConfiguration();
            foreach (ISceneService service in new ISceneService[] { scene.FrameRate, scene.EditorCamera })
            {
                service.InitializeInScene(exercise);
            }
            scene.EditorCamera.Start();
            // The vegetation renderer draws for the scene's camera.
            scene.Vegetation.AddCamera(scene.EditorCamera.GetCamera());

            // The rearview mirrors hand their cameras to the frame-rate service.
            scene.MirrorHigh = Mirror(scene.FrameRate, "Mirror HIGH", Priority.HIGH);
            scene.MirrorLow = Mirror(scene.FrameRate, "Mirror LOW", Priority.LOW);

            // The scenery data asset: a vegetation setting for the urban scenery.
            scene.ScenesData = ScriptableObject.CreateInstance<ScenesDataSetting>();
            var vegetation = ScriptableObject.CreateInstance<VegetationSetting>();
            vegetation.Setting[new VegetationSetting.VegetationKey(EnvironmentParams.TIntensity.HIGH)] = 0.8f;
            scene.ScenesData.Setting[new ScenesDataKey(SceneryParams.TScenery.URBAN, SceneryParams.TLocalization.DEFAULT)].VegetationSetting = vegetation;

            if (log != null)
            {
                new GameObject("ServicesHost").AddComponent<ServicesHost>().Begin(scene, log);
            }
            return scene;
        }

        private static Camera Mirror(IFrameRateService frameRate, string name, Priority priority)
        {
            var mirror = new GameObject(name);
            var glass = new GameObject(name + " glass").AddComponent<MeshRenderer>();
            glass.transform.SetParent(mirror.transform);
            Camera camera = mirror.AddComponent<Camera>();
            frameRate.SubscribeCamera(camera, priority, glass);
            return camera;
        }
    }

    /// <summary>
    /// The user and the host's console: drives the scenery, download and editor camera jobs once, then
    /// prints each FPS reading with the mirrors' renders, presses action 458 (the FPS overlay) after
    /// one second and prints the overlay.
    /// </summary>
    public class ServicesHost : MonoBehaviour
    {
        private ServicesScene _scene;
        private TextWriter _log;
        private float _pressAt;
        private float _nextReport;
        private bool _pressed;
        private bool _overlayShown;

        public void Begin(ServicesScene scene, TextWriter log)
        {
            _scene = scene;
            _log = log;
            _pressAt = Time.time + 1f;
            _nextReport = Time.time + 0.5f;

            var paths = new RemoteFileDownloadPaths();
            foreach (string path in new[] { "Temp/replay_0001.dat", "Temp/telemetry_0001.csv", "Temp/Info.txt" })
            {
                paths.AddPath(path);
            }
            log.WriteLine($"B3 downloaded: replay {paths.ReplayPath}, telemetry {paths.TelemetryPath}");

            var vegetation = scene.ScenesData.GetSetting<VegetationSetting>("URBAN", "DEFAULT");
            log.WriteLine($"B4 URBAN DEFAULT scenery, B5 its vegetation at HIGH intensity: "
                + vegetation.Setting[new VegetationSetting.VegetationKey(EnvironmentParams.TIntensity.HIGH)]);

            TrainingManagerEditorCameraService editor = scene.EditorCamera;
            editor.ToggleCameraLayer("Water");
            editor.ToggleVegetation();
            editor.UpdateCameraPosition(new Vector3(10f, 50f, -20f));
            editor.ChangeCameraMode(TellaDor.Services.TrainingManager.TmCameraModes.ORTHO);
            log.WriteLine($"B6 editor camera {editor.MainCamera.name} at {editor.MainCamera.position}, "
                + $"FSM events [{string.Join(", ", editor.MainCamera.GetComponent<PlayMakerFSM>().ReceivedEvents)}], "
                + $"culling mask {editor.GetCamera().cullingMask:X8}, Water layer drawn {(editor.GetCamera().cullingMask & 1 << LayerMask.NameToLayer("Water")) != 0}, "
                + $"vegetation drawn for it {scene.Vegetation.Cameras.Contains(editor.GetCamera())}");
        }

        private void Update()
        {
            if (_overlayShown)
            {
                _log.WriteLine($"B1 overlay: {string.Join(" | ", GUILayout.Drawn)}");
                _overlayShown = false;
            }
            if (!_pressed && Time.time >= _pressAt)
            {
                _pressed = true;
                _overlayShown = true;
                _log.WriteLine("B1 press action 458");
                _scene.Input.Press(InputService.FPSCounter);
            }
            if (Time.time > _nextReport)
            {
                _nextReport += 0.5f;
                _log.WriteLine($"B1/B2 {Time.time:0.00} s: {_scene.FpsCounter.CurrentFps} FPS, "
                    + $"mirror HIGH rendered {_scene.MirrorHigh.RenderCount}, LOW {_scene.MirrorLow.RenderCount}");
            }
        }
    }
}
