using UnityEngine;

namespace RouteCreator {
    public partial class FreeRouteCharacter {
        /// <summary>
        /// Velocity along the character's forward, in m/s.
        /// </summary>
        Vector3 _characterSpeed;

        /// <summary>
        /// Acceleration along the character's forward, in m/s².
        /// </summary>
        Vector3 _characterAccel;
    }
}
