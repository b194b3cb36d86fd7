/*
 * Renders registered cameras by hand and chooses how many of them to draw from the current frame
 * rate: the higher the rate, the larger the set. SubscribeCamera disables each camera and files it
 * into nested tier lists. InitializeInScene starts a loop that picks a tier from FpsCounter,
 * renders it, then waits that tier's interval. Changes of environment configuration or cargo load
 * trigger ForceUpdateRearviews, which after a delay renders the full high-rate set once.
 * FinalizeInScene stops the coroutines and removes the event handlers.
 */
using System.Collections.Generic;
using TellaDor.Services.EnvironmentService;
using VehicleDynamics;
using TellaDor.Services.VR;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.FrameRateService
{
    public class FrameRateService : MonoService, IFrameRateService
    {
        public FrameRateSetting FrameRateSetting;
        public FPSCounter FpsCounter;

        [Inject]
        IAWSCameraService cameraService;

        [Inject]
        private IGlobalVRService globalVrService;

        [Inject] 
        private IEnvironmentService _environmentService;

        [Inject] 
        private IVehicleService _vehicleService;
        
        [Inject]
        private IInputService _inputService;

        private ICargo cargo;

        /// <summary>
        /// Points at one of the four tier lists rather than holding cameras of its own, so a camera
        /// added to that tier later shows up here too.
        /// </summary>
        private List<Camera> _camerasToRender = new List<Camera>();
        public int CurrentFps => FpsCounter.CurrentFps;
        /// <summary>
        /// Keeps the UpdateCameras loop running; when set to false through EnableCameras, the loop
        /// ends after its current wait.
        /// </summary>
        private bool _systemEnabled = true;
        public float WaitingTimeToRefresh { get; set; } = 1;

        private float _updateInterval;

        public FrameRateSetting RateSetting => FrameRateSetting;

        private List<Camera> _lowFrameRate = new List<Camera>();
        private List<Camera> _midLowFrameRate = new List<Camera>();
        private List<Camera> _midHighFrameRate = new List<Camera>();
        private List<Camera> _highFrameRate = new List<Camera>();

        public override event ServiceReady OnServiceReady;
        public override event ServiceInitializationFailed OnServiceFailed;

        public void InitializeInScene(IExerciseConfiguration exerciseConfiguration)
        {

            // A second instance reports failure and returns before subscribing to anything or
            // starting the loop.
            if (CheckInstance())
            {
                OnServiceFailed?.Invoke(this, Failures.ALREADY_INSTANCED, 1,
                    $"Service {ServiceName} has been instanced twice");
                return;
            }

            // Subscribes now if the environment service is ready, otherwise waits for its ready
            // event; the vehicle service below follows the same pattern.
            if (_environmentService.IsServiceReady)
            {
                SubscribeToChangeEnvironment();
            }
            else
            {
                _environmentService.OnServiceReady += EnvironmentServiceOnServiceReady;
            }

            if (_vehicleService.IsServiceReady)
            {
                SubscribeToChangeCargo();
            }
            else
            {
                _vehicleService.OnServiceReady += VehicleServiceOnServiceReady;
            }
            
            // CurrentFps is 0 until the counter completes its first half-second window, so with
            // the default thresholds the loop matches no tier at first.
            FpsCounter.Initialize(_inputService);

            StartCoroutine(UpdateCameras());

            IsServiceReady = true;
            OnServiceReady?.Invoke(this);
        }

        public void OnExerciseEndInScene()
        {
            IsServiceReady = false;
        }

        public void FinalizeInScene()
        {
            StopAllCoroutines();
            _camerasToRender.Clear();
            _camerasToRender = null;

            StopAllCoroutines();
            _environmentService.OnEnvConfiguration -= EnvironmentServiceOnEnvConfiguration;

            if (cargo != null)
            {
                cargo.OnLoadChanged -= CargoOnOnLoadChanged;
            }
        }

        private void VehicleServiceOnServiceReady(IService service)
        {
            // Removed first so this handler runs only once.
            _vehicleService.OnServiceReady -= VehicleServiceOnServiceReady;
            SubscribeToChangeCargo();
        }

        private void SubscribeToChangeCargo()
        {
            // Prevents subscribing to the same cargo twice.
            if (cargo != null)
            {
                return;
            }

            cargo = _vehicleService.MainVehicle.GetComponentInVehicle<ICargo>();
            cargo.OnLoadChanged += CargoOnOnLoadChanged;
        }

        private void EnvironmentServiceOnServiceReady(IService service)
        {
            _environmentService.OnServiceReady -= EnvironmentServiceOnServiceReady;
            SubscribeToChangeEnvironment();

        }

        private void SubscribeToChangeEnvironment()
        {
            _environmentService.OnEnvConfiguration += EnvironmentServiceOnEnvConfiguration;

        }

        private void CargoOnOnLoadChanged()
        {
            StartCoroutine(ForceUpdateRearviews());
        }

        private void EnvironmentServiceOnEnvConfiguration(IEnvironmentConfiguration environmentConfiguration)
        {
            StartCoroutine(ForceUpdateRearviews());
        }

        /// <summary>
        /// Waits WaitingTimeToRefresh seconds (1 by default), then renders every camera in the
        /// high-rate list once. It leaves that list and its interval selected for UpdateCameras,
        /// which replaces them on its next pass unless the rate is at or below LowFrameRate.
        /// </summary>
        System.Collections.IEnumerator ForceUpdateRearviews()
        {
            yield return new WaitForSeconds(WaitingTimeToRefresh);
            _camerasToRender = _highFrameRate;
            _updateInterval = RateSetting.HighUpdateInterval;
            foreach (var camera in _camerasToRender)
            {
                camera.Render();
            }
        }

        public void SubscribeCamera(Camera camera, Priority renderPriority, Renderer rearviewRenderer)
        {
            // Disabled so Unity does not render it on its own; it is drawn only by the Render
            // calls in this class.
            camera.enabled = false;

            // A higher priority puts a camera in more lists, so it keeps rendering at lower frame
            // rates: HIGH is in all four lists, LOW only in the high-rate list. At 40 FPS with the
            // default thresholds the mid-high list is used, which renders MID_LOW, MID_HIGH and
            // HIGH cameras but not LOW ones.
            switch (renderPriority)
            {
                case Priority.LOW:
                    _highFrameRate.Add(camera);
                    break;
                case Priority.MID_LOW:
                    _midHighFrameRate.Add(camera);
                    _highFrameRate.Add(camera);
                    break;
                case Priority.MID_HIGH:
                    _midLowFrameRate.Add(camera);
                    _midHighFrameRate.Add(camera);
                    _highFrameRate.Add(camera);
                    break;
                case Priority.HIGH:
                    _lowFrameRate.Add(camera);
                    _midLowFrameRate.Add(camera);
                    _midHighFrameRate.Add(camera);
                    _highFrameRate.Add(camera);
                    break;
                default:
                    // Any value outside the four named priorities is rejected.
                    throw new System.ArgumentOutOfRangeException(nameof(renderPriority), renderPriority, null);
            }            
        }

        public void EnableCameras(bool enable)
        {
            // Passing true starts the loop again; false lets a running loop end after its current
            // wait.
            _systemEnabled = enable;

            if (_systemEnabled)
                StartCoroutine(UpdateCameras());
        }

        private System.Collections.IEnumerator UpdateCameras()
        {
            while (_systemEnabled)
            {
                // Thresholds are checked from high down with strict comparisons: with the
                // defaults, 46 FPS picks the high list and exactly 45 picks the mid-high one. At
                // or below LowFrameRate no branch runs, and the previous list and interval stay in
                // use.
                if (CurrentFps > RateSetting.HighFrameRate)
                {
                    _camerasToRender = _highFrameRate;
                    _updateInterval = RateSetting.HighUpdateInterval;
                }
                else if (CurrentFps > RateSetting.MidHighFrameRate)
                {
                    _camerasToRender = _midHighFrameRate;
                    _updateInterval = RateSetting.MidHighUpdateInterval;
                }
                else if (CurrentFps > RateSetting.MidLowFrameRate)
                {
                    _camerasToRender = _midLowFrameRate;
                    _updateInterval = RateSetting.MidLowUpdateInterval;
                }
                else if (CurrentFps > RateSetting.LowFrameRate)
                {
                    _camerasToRender = _lowFrameRate;
                    _updateInterval = RateSetting.LowUpdateInterval;
                }
                
                foreach (var camera in _camerasToRender)
                {
                    camera.Render();
                }

                // An interval of 0, the starting value, waits only until the next frame.
                yield return new WaitForSeconds(_updateInterval);
            }
        }
    }
}
