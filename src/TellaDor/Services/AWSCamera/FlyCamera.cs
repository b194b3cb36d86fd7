using UnityEngine;

namespace TellaDor.Services.AWSCamera
{
    /// <summary>
    /// Free-flying control of the editor camera.
    /// </summary>
    public class FlyCamera : MonoBehaviour
    {
    }
}
