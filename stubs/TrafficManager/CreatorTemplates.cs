// Stands in for the spawning framework's creator templates (what each simulator mode adds to a spawned
// entity). The placeholder entities need nothing added.
using TellaDor.SimulatorModes;
using UnityEngine;

namespace BraveTia.Common.TrafficManager
{
    public static class CreatorTemplates
    {
        public static void Instantiate(GameObject entity, Mode mode)
        {
        }
    }
}
