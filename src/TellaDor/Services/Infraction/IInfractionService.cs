using System;

namespace TellaDor.Services.Infraction
{
    /// <summary>
    /// Detects the driver's infractions and tells its subscribers of each one.
    /// </summary>
    public interface IInfractionService
    {
        void SubscribeAnyInfraction(Action<InfractionEventData> handler);

        void UnSubscribeAnyInfraction(Action<InfractionEventData> handler);
    }
}
