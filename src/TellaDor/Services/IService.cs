namespace TellaDor.Services
{
    public delegate void ServiceReady(IService service);

    public delegate void ServiceInitializationFailed(IService service, Failures failure, int code, string message);

    /// <summary>
    /// A service of the simulator: it tells when it is ready, or why it could not start.
    /// </summary>
    public interface IService
    {
        string ServiceName { get; }
        bool IsServiceReady { get; }

        event ServiceReady OnServiceReady;
        event ServiceInitializationFailed OnServiceFailed;
    }
}
