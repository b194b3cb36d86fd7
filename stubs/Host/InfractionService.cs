// Stand-in for infraction detection: the host commits an infraction and the subscribers hear it.
using System;
using System.Collections.Generic;
using TellaDor.Services.Infraction;

namespace Host
{
    public class InfractionService : IInfractionService
    {
        private readonly List<Action<InfractionEventData>> subscribers = new List<Action<InfractionEventData>>();

        public void SubscribeAnyInfraction(Action<InfractionEventData> handler)
        {
            lock (subscribers)
            {
                subscribers.Add(handler);
            }
        }

        public void UnSubscribeAnyInfraction(Action<InfractionEventData> handler)
        {
            lock (subscribers)
            {
                subscribers.Remove(handler);
            }
        }

        /// <summary>
        /// The driver commits the infraction (main thread).
        /// </summary>
        public void Commit(InfractionId id)
        {
            Action<InfractionEventData>[] handlers;
            lock (subscribers)
            {
                handlers = subscribers.ToArray();
            }
            var data = new InfractionEventData(id);
            foreach (var handler in handlers)
            {
                handler(data);
            }
        }
    }
}
