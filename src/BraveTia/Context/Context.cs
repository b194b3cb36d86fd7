using BraveTia.SmartObjects;
using UnityEngine;

namespace BraveTia.Context
{
    /// <summary>
    /// What the script classes share while scripts run: objective scores, played locutions and the
    /// scene's smart objects.
    /// </summary>
    public class Context
    {
        public Objectives Objectives { get; } = new Objectives();

        public Locutions Locutions { get; } = new Locutions();

        /// <summary>
        /// The scene's smart object with this name (inactive ones too), or null. Main thread only.
        /// </summary>
        public SmartObject GetSmartObject(string name)
        {
            foreach (var smartObject in Object.FindObjectsOfType<SmartObject>(true))
            {
                if (smartObject.name == name)
                {
                    return smartObject;
                }
            }
            return null;
        }
    }
}
