/*
 * Measures frame rate over fixed half-second windows of real time. It keeps the last reading, plus
 * the minimum, maximum and average across all readings, and draws them in an on-screen box while a
 * toggle button has turned display on. Initialize must run first: it takes the input service,
 * subscribes the toggle at once or when that service reports ready, and starts the first window.
 * Update counts frames and closes windows, OnGUI reads the figures, and OnDestroy drops both
 * subscriptions.
 */
using UnityEngine;

namespace TellaDor.Services.FrameRateService
{
    public class FPSCounter : MonoBehaviour
    {
        private IInputService _inputService;
        /// <summary>
        /// Action id under which the toggle is subscribed and unsubscribed; both calls must use the
        /// same value.
        /// </summary>
        private const int actionFPSCounter = 458;

        public bool _enabled;
        private const float FpsMeasurePeriod = 0.5f;
        private int _fpsAccumulator = 0;
        private float _fpsNextPeriod;
        /// <summary>
        /// Starts at infinity so the first reading always becomes the minimum.
        /// </summary>
        private float _minFps = Mathf.Infinity;
        private float _maxFps = 0;
        private float _averageFps = 0;
        private int _timesCalculate = 0;
        private int _totalFps = 0;

        public int CurrentFps { get; private set; }

        public void Initialize(IInputService inputService)
        {
            _inputService = inputService;

            if (_inputService.IsServiceReady)
            {
                _inputService.SubscribeButtonPressed(FPSCounterEnabled, actionFPSCounter);
            }
            else
            {
                SubscribeToButton();
            }
            
            // Measured on the unscaled real-time clock, so changing Time.timeScale does not
            // stretch a window.
            _fpsNextPeriod = Time.realtimeSinceStartup + FpsMeasurePeriod;
        }

        private void SubscribeToButton()
        {
            _inputService.OnServiceReady += InputServiceOnServiceReady;
        }

        private void InputServiceOnServiceReady(IService service)
        {
            _inputService.SubscribeButtonPressed(FPSCounterEnabled, actionFPSCounter);
        }

        private void FPSCounterEnabled(InputEventData obj)
        {
            _enabled = !_enabled;
        }

        private void OnDestroy()
        {
            if (_inputService != null)
            {
                _inputService.UnsubscribeButtonPressed(FPSCounterEnabled, actionFPSCounter);
                _inputService.OnServiceReady -= InputServiceOnServiceReady;
            }
        }

        private void Update()
        {
            _fpsAccumulator++;
            if (Time.realtimeSinceStartup > _fpsNextPeriod)
            {
                // Frames divided by window length: 31 frames in a 0.5 s window gives 31 / 0.5 =
                // 62, and the cast truncates any fraction.
                CurrentFps = (int)(_fpsAccumulator / FpsMeasurePeriod);
                _fpsAccumulator = 0;
                // Advances by a fixed step instead of resetting from the current time, so the
                // windows do not drift; after a frame longer than a window they start again from now.
                _fpsNextPeriod += FpsMeasurePeriod;
                if (_fpsNextPeriod < Time.realtimeSinceStartup)
                {
                    _fpsNextPeriod = Time.realtimeSinceStartup + FpsMeasurePeriod;
                }
                // One reading may be both a new minimum and a new maximum, as the first one is.
                if (CurrentFps < _minFps)
                {
                    _minFps = CurrentFps;
                }
                if (CurrentFps > _maxFps)
                {
                    _maxFps = CurrentFps;
                }

                _timesCalculate++;
                _totalFps += CurrentFps;

                // Mean of the window readings, each weighted equally: readings 60, 40 and 50 give
                // 150 / 3 = 50.
                _averageFps = (float)_totalFps / _timesCalculate;
            }

        }

        void OnGUI()
        {
            // Nothing is drawn until the toggle button has been pressed an odd number of times.
            if(!_enabled) return;

            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.Label(CurrentFps + " FPS");
            GUILayout.Label(_minFps + " Min");
            GUILayout.Label(_maxFps + " Max");
            GUILayout.Label(_averageFps + " Average");

            GUILayout.EndVertical();
        }
    }
}
