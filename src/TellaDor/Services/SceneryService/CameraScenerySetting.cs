/*
 * Camera asset for a scenery: clip planes and cull-distance sets, with a separate far distance and
 * separate cull distances for low visibility.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.SceneryService
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "CameraScenerySetting.asset", menuName = "ScenerySetting/Camera Setting", order = 2000)]
    public class CameraScenerySetting : ScenerySetting
    {
        public LogicCameraLayerCullDistanceScriptable CullDistances;
        public LogicCameraLayerCullDistanceScriptable LowVisibilityCullDistances;
        
        [Space]
        [Range(0,200)]
        public float Near = 0.2f;
        [Range(0,10000)]
        public float Far = 1800;
        public float LowVisibilityFar = 800;

        [Space]
        public List<CullingDistance> DistancesToUse = new List<CullingDistance>();
    }
}
