// Stand-in for the simulator's input service (keyboard, wheel and pedal devices): action names map
// to ids; the host presses an action and its subscribers are called over a copy of the list, since a
// handler may unsubscribe itself.
using System;
using System.Collections.Generic;
using TellaDor.Services;

namespace Host
{
    public class InputService : HostService, IInputService
    {
        public const int Continue = 1;
        public const int FPSCounter = 458;

        private readonly Dictionary<string, int> _actions = new Dictionary<string, int>
        {
            { "Continue", Continue },
            { "FPSCounter", FPSCounter }
        };

        private readonly Dictionary<int, List<Action<InputEventData>>> _subscribers =
            new Dictionary<int, List<Action<InputEventData>>>();

        /// <summary>
        /// The id of a named action, -1 for a name the devices do not know.
        /// </summary>
        public int GetActionId(string action)
        {
            return _actions.TryGetValue(action, out var id) ? id : -1;
        }

        // Scripts subscribe from their own thread while the host presses on the main one.
        public void SubscribeButtonPressed(Action<InputEventData> onPressed, int actionId)
        {
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(actionId, out var list))
                {
                    list = new List<Action<InputEventData>>();
                    _subscribers.Add(actionId, list);
                }

                list.Add(onPressed);
            }
        }

        public void UnsubscribeButtonPressed(Action<InputEventData> onPressed, int actionId)
        {
            lock (_subscribers)
            {
                if (_subscribers.TryGetValue(actionId, out var list))
                {
                    list.Remove(onPressed);
                }
            }
        }

        /// <summary>
        /// How many handlers wait for the action (the host presses once a script waits for it).
        /// </summary>
        public int SubscriberCount(int actionId)
        {
            lock (_subscribers)
            {
                return _subscribers.TryGetValue(actionId, out var list) ? list.Count : 0;
            }
        }

        public void Press(string action)
        {
            Press(GetActionId(action));
        }

        public void Press(int actionId)
        {
            Action<InputEventData>[] subscribers;
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(actionId, out var list))
                {
                    return;
                }
                subscribers = list.ToArray();
            }

            var data = new InputEventData(actionId);
            foreach (var subscriber in subscribers)
            {
                subscriber(data);
            }
        }
    }
}
