namespace TellaDor.Services.Infraction
{
    /// <summary>
    /// An infraction the driver has committed.
    /// </summary>
    public class InfractionEventData
    {
        public InfractionEventData(InfractionId id)
        {
            Id = id;
        }

        public InfractionId Id { get; }
    }
}
