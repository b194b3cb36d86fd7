/*
 * Scenery-wide asset: which physic materials count as allowed ground, the scene's horizontal
 * extent and height range, infraction filtering, and whether a lake is present.
 */
using TellaDor.Services.Infraction;
using UnityEngine;

namespace TellaDor.Services.SceneryService
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "BasicScenerySetting.asset", menuName = "ScenerySetting/Basic ScenerySetting", order = 2000)]
    public class BasicScenerySetting : ScenerySetting
    {
        public PhysicMaterial[] allowedGrounds;
        [Tooltip("Half of the upper side of the scene.")] public float SceneryRadius;
        public InfractionFilter InfractionFilter;
        public SceneryHeight Height = new SceneryHeight();
        public bool SceneryHasLake = false;

        public BasicScenerySetting()
        {
            // Sets the inherited unusedAssetsPosition to a point 5000 units out on each axis; a
            // value saved in the asset replaces it when the asset loads.
            unusedAssetsPosition = new Vector3(5000f, 5000f, 5000f);
        }

        [System.Serializable]
        public class SceneryHeight
        {
            public float min = -55f;
            public float max = 55f;
        }
    }
}
