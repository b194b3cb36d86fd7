using System;

namespace TellaDor.Services
{
    /// <summary>
    /// The input devices as actions: each action has a numeric id, and a press of an action calls
    /// its subscribers.
    /// </summary>
    public interface IInputService : IService
    {
        int GetActionId(string action);

        void SubscribeButtonPressed(Action<InputEventData> onPressed, int actionId);
        void UnsubscribeButtonPressed(Action<InputEventData> onPressed, int actionId);
    }
}
