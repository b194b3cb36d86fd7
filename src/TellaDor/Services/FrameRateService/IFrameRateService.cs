using UnityEngine;

namespace TellaDor.Services.FrameRateService
{
    /// <summary>
    /// Renders the subscribed mirror cameras by hand, as often as the frame rate allows.
    /// </summary>
    public interface IFrameRateService : ISceneService, IService
    {
        void SubscribeCamera(Camera camera, Priority renderPriority, Renderer rearviewRenderer);
    }
}
