using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// A service that is a component of the scene.
    /// </summary>
    public abstract class MonoService : MonoBehaviour, IService
    {
        public string ServiceName
        {
            get { return this.GetType().ToString(); }
        }

        public bool IsServiceReady { get; protected set; }

        public abstract event ServiceReady OnServiceReady;
        public abstract event ServiceInitializationFailed OnServiceFailed;

        /// <summary>
        /// True when another instance of the same service already runs (is ready) in the scene.
        /// </summary>
        protected bool CheckInstance()
        {
            foreach (var service in FindObjectsOfType<MonoService>())
            {
                if (service != this && service.GetType() == GetType() && service.IsServiceReady)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
