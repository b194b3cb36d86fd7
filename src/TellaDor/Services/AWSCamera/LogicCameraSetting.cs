using UnityEngine;

namespace TellaDor.Services.AWSCamera
{
    /// <summary>
    /// The setting asset a logic camera is made from.
    /// </summary>
    public class LogicCameraSetting : ScriptableObject
    {
    }
}
