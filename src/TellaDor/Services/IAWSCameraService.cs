using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// The camera service of the scene; MainCamera is the transform of the camera in use.
    /// </summary>
    public interface IAWSCameraService
    {
        Transform MainCamera { get; }
    }
}
