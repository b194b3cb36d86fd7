// Stand-in base of the host's services (input, environment, vehicle): ready from the start.
using TellaDor.Services;

namespace Host
{
    public abstract class HostService : IService
    {
        public string ServiceName
        {
            get { return GetType().ToString(); }
        }

        public bool IsServiceReady
        {
            get { return true; }
        }

        public event ServiceReady OnServiceReady;
        public event ServiceInitializationFailed OnServiceFailed;
    }
}
