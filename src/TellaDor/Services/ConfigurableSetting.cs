using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// A setting asset; unusedAssetsPosition is where the assets a setting does not use are put
    /// away.
    /// </summary>
    public class ConfigurableSetting : ScriptableObject
    {
        public Vector3 unusedAssetsPosition;
    }
}
