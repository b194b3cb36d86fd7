// Stand-in base of the host's services (input, environment, vehicle): ready from the start unless
// built otherwise; SetReady makes a waiting service ready and raises OnServiceReady.
using TellaDor.Services;

namespace Host
{
    public abstract class HostService : IService
    {
        protected HostService(bool ready)
        {
            IsServiceReady = ready;
        }

        public string ServiceName
        {
            get { return GetType().ToString(); }
        }

        public bool IsServiceReady { get; private set; }

        public event ServiceReady OnServiceReady;
        public event ServiceInitializationFailed OnServiceFailed;
    }
}
