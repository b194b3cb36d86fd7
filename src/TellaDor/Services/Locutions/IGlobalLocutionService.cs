using System;

namespace TellaDor.Services.Locutions
{
    /// <summary>
    /// Speaks locutions by id, one at a time.
    /// </summary>
    public interface IGlobalLocutionService
    {
        /// <summary>
        /// Raised when a locution has been spoken to its end.
        /// </summary>
        event Action OnSpeaked;

        void Speak(string id);

        void Stop();
    }
}
