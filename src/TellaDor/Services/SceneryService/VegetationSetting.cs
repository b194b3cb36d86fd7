/*
 * Vegetation asset for a scenery: the base package and persistent storage package, and density and
 * draw distances split between simulation and VR and between normal and low visibility. It also
 * holds an extra distance for full-beam lights. A hidden serialized map holds one float per
 * intensity level, which the constructor seeds to 0 for any missing level, and its keys compare by
 * intensity alone.
 */
using AwesomeTechnologies.Vegetation.PersistentStorage;
using TellaDor.Services.EnvironmentService;
using UnityEngine;
using Assets.tellador.CommonTools.Utils;

namespace TellaDor.Services.SceneryService
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "VegetationSetting.asset", menuName = "ScenerySetting/Vegetation Setting", order = 2000)]
    public class VegetationSetting : ScenerySetting
    {
        public EnvironmentParams.TVegetation VegetationBasePackage;
        public PersistentVegetationStoragePackage PersistentVegetation;

        public VegetationDensity simulationDensity;

        public VegetationDensity vrDensity;

        public float extraDistanceForFullBeamLights;

        public VegetationDistance simulationDistance;
        public VegetationDistance vrDistance;

        public VegetationDistance simulationLowVisibilityDistance;
        public VegetationDistance vrLowVisibilityDistance;

        /// <summary>
        /// Hidden from the default inspector but still serialized.
        /// </summary>
        [HideInInspector, SerializeField] private SerializeDictionary _setting = new SerializeDictionary();

        public VegetationSetting()
        {
            // Same index-to-enum cast as elsewhere: every member is covered only if the intensity
            // values run 0, 1, 2 and so on.
            for (int i = 0; i < System.Enum.GetNames(typeof(EnvironmentParams.TIntensity)).Length; i++)
            {
                var objKey = new VegetationKey((EnvironmentParams.TIntensity)i);
                // Only missing levels are added, each with 0, so an existing value is kept.
                if (!Setting.ContainsKey(objKey)) Setting.Add(objKey, 0);
            }
        }

        public SerializeDictionary<VegetationKey, float> Setting => _setting;

        [System.Serializable]
        public class SerializeDictionary : SerializeDictionary<VegetationKey, float>
        {
            public SerializeDictionary() : base(new VegetationKey.EqualityComparer()) { }
        }

        [System.Serializable]
        public class VegetationKey
        {
            [SerializeField] private string _id;
            [SerializeField] private EnvironmentParams.TIntensity _intensity;

            [SerializeField] private bool _isExpanded;

            /// <summary>
            /// _intensity still holds the enum's zero value here, so Id is that member's name, or
            /// "0" when no member has value 0.
            /// </summary>
            public VegetationKey()
            {
                _id = _intensity.ToString();
            }

            public VegetationKey(EnvironmentParams.TIntensity intensity)
            {
                ChangeKey(intensity);
            }

            public string Id => _id;

            public EnvironmentParams.TIntensity Intensity
            {
                get => _intensity;
                // Setting Intensity leaves Id unchanged; ChangeKey updates both.
                set { _intensity = value; }
            }

            public bool IsExpanded
            {
                get => _isExpanded;
                set => _isExpanded = value;
            }

            public void ChangeKey(EnvironmentParams.TIntensity value)
            {
                _id = value.ToString();
                _intensity = value;
            }

            public class EqualityComparer : System.Collections.Generic.IEqualityComparer<VegetationKey>
            {
                public bool Equals(VegetationKey x, VegetationKey y)
                {
                    // Id and IsExpanded play no part; a single null argument throws on the
                    // property access.
                    return ReferenceEquals(x, y) || x.Intensity == y.Intensity;
                }

                public int GetHashCode(VegetationKey obj)
                {
                    // The enum value itself serves as the hash, so distinct levels never share
                    // one.
                    return (int)obj.Intensity;
                }
            }
        }

        [System.Serializable]
        public struct VegetationDensity
        {
            public float plantDensity;
            public float treeDensity;
            public float grassDensity;
        }

        [System.Serializable]
        public struct VegetationDistance
        {
            public float billboardDistance;
            public float treeDistance;
            public float vegetationDistance;
        }
    }
}
