// Stands in for the spawning framework's creator templates (what each simulator mode adds to a spawned
// entity). The placeholder entities need nothing added, so it keeps which entity was made for which mode.
using System.Collections.Generic;
using TellaDor.SimulatorModes;
using UnityEngine;

namespace BraveTia.Common.TrafficManager
{
    public static class CreatorTemplates
    {
        public static readonly List<KeyValuePair<GameObject, Mode>> Instantiated = new List<KeyValuePair<GameObject, Mode>>();

        public static void Instantiate(GameObject entity, Mode mode)
        {
            Instantiated.Add(new KeyValuePair<GameObject, Mode>(entity, mode));
        }
    }
}
