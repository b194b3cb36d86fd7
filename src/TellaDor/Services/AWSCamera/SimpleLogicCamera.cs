using UnityEngine;

namespace TellaDor.Services.AWSCamera
{
    /// <summary>
    /// The plain logic camera: the component that marks the camera object.
    /// </summary>
    public class SimpleLogicCamera : MonoBehaviour, ILogicCamera
    {
    }
}
