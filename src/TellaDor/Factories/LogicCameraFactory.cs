using TellaDor.Services.AWSCamera;
using UnityEngine;
using Zenject;

namespace TellaDor.Factories
{
    /// <summary>
    /// Makes the camera object of a logic camera: a Camera with its fly and ortho controls, its
    /// PlayMaker FSM and the SimpleLogicCamera that is returned.
    /// </summary>
    public class LogicCameraFactory : IFactory<LogicCameraSetting, CamParams, ILogicCamera>
    {
        public ILogicCamera Create(LogicCameraSetting setting, CamParams camParams)
        {
            var cameraObject = new GameObject("LogicCamera");
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<FlyCamera>();
            cameraObject.AddComponent<OrthoCamera>();
            cameraObject.AddComponent<PlayMakerFSM>();
            return cameraObject.AddComponent<SimpleLogicCamera>();
        }
    }
}
