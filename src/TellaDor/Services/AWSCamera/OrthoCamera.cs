using UnityEngine;

namespace TellaDor.Services.AWSCamera
{
    /// <summary>
    /// Top-down orthographic control of the editor camera.
    /// </summary>
    public class OrthoCamera : MonoBehaviour
    {
    }
}
