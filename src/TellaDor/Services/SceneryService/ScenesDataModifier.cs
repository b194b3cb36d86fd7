/*
 * Holds the ten settings assets for one scenery and localization, each exposed through a plain
 * get/set property, and finds one of them by type. GetScenerySetting is the read path
 * ScenesDataSetting.GetSetting uses. The fields are set in the inspector or through the setters
 * and stay null until then.
 */
using System;

using TellaDor.Services.EnvironmentService;
using TellaDor.Services.EnvironmentService.PostProcessing;
using TellaDor.Services.EnvironmentService.Shadow;
using UnityEngine;

namespace TellaDor.Services.SceneryService
{
    [Serializable]
    public class ScenesDataModifier
    {
        /// <summary>
        /// Any of these fields may be null; lookups skip null fields.
        /// </summary>
        [SerializeField] private BasicScenerySetting _basicScenerySetting;
        [SerializeField] private EnvironmentSetting _envSetting;
        [SerializeField] private TrafficSetting _trafficSetting;
        [SerializeField] private EnviroSkySetting _enviroSkySettings;
        [SerializeField] private PostProcessingSetting _postProcessingSetting;
        [SerializeField] private ShadowSetting _shadowSetting;
        [SerializeField] private VegetationSetting _vegetationSetting;
        [SerializeField] private CameraScenerySetting _cameraScenerySetting;
        [SerializeField] private TrafficSpeedsSetting _trafficSpeedsSetting;
        [SerializeField] private MinimapSetting _minimapSetting;

        /// <summary>
        /// The setters replace an asset without checks, and GetScenerySetting sees the new one on
        /// its next call.
        /// </summary>
        public BasicScenerySetting BasicScenerySetting
        {
            get => _basicScenerySetting;
            set => _basicScenerySetting = value;
        }

        public EnvironmentSetting EnvSetting
        {
            get => _envSetting;
            set => _envSetting = value;
        }

        public TrafficSetting TrafficSetting
        {
            get => _trafficSetting;
            set => _trafficSetting = value;
        }

        public EnviroSkySetting EnviroSkySettings
        {
            get => _enviroSkySettings;
            set => _enviroSkySettings = value;
        }

        public PostProcessingSetting PostProcessingSetting
        {
            get => _postProcessingSetting;
            set => _postProcessingSetting = value;
        }

        public ShadowSetting ShadowSetting
        {
            get => _shadowSetting;
            set => _shadowSetting = value;
        }

        public VegetationSetting VegetationSetting
        {
            get => _vegetationSetting;
            set => _vegetationSetting = value;
        }

        public CameraScenerySetting CameraScenerySetting
        {
            get => _cameraScenerySetting;
            set => _cameraScenerySetting = value;
        }

        public TrafficSpeedsSetting TrafficSpeedsSetting
        {
            get => _trafficSpeedsSetting;
            set => _trafficSpeedsSetting = value;
        }

        public MinimapSetting MinimapSetting
        {
            get => _minimapSetting;
            set => _minimapSetting = value;
        }

        /// <summary>
        /// Tests the fields in a fixed order and returns the first whose object is a T, or null
        /// when none is; a null field never matches. This order differs from the declaration order,
        /// with the sky setting ahead of traffic. When T is a base type shared by several fields,
        /// the first non-null field of that type in this order wins.
        /// </summary>
        public T GetScenerySetting<T>() where T : ScriptableObject
        {
            if (_basicScenerySetting is T)
            {
                return _basicScenerySetting as T;
            }

            if (_envSetting is T)
            {
                return _envSetting as T;
            }

            if (_enviroSkySettings is T)
            {
                return _enviroSkySettings as T;
            }

            if (_trafficSetting is T)
            {
                return _trafficSetting as T;
            }

            if (_postProcessingSetting is T)
            {
                return _postProcessingSetting as T;
            }

            if (_shadowSetting is T)
            {
                return _shadowSetting as T;
            }

            if (_vegetationSetting is T)
            {
                return _vegetationSetting as T;
            }

            if (_cameraScenerySetting is T)
            {
                return _cameraScenerySetting as T;
            }

            if (_trafficSpeedsSetting is T)
            {
                return _trafficSpeedsSetting as T;
            }

            if (_minimapSetting is T)
            {
                return _minimapSetting as T;
            }

            // Also reached when the only field of type T is unset.
            return null;
        }
    }
}
