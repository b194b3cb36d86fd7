// Stand-in for speech: a locution "speaks" for a while of simulated time, then raises OnSpeaked on a
// later frame. It keeps the ids it spoke.
using System;
using System.Collections.Generic;
using TellaDor.Services.Locutions;
using UnityEngine;

namespace Host
{
    public class LocutionService : MonoBehaviour, IGlobalLocutionService
    {
        /// <summary>
        /// How long each locution lasts, in seconds.
        /// </summary>
        public float Duration = 2f;

        public readonly List<string> Spoken = new List<string>();

        private float remaining = -1f;

        public event Action OnSpeaked;

        private string speaking;

        public void Speak(string id)
        {
            Spoken.Add(id);
            speaking = id;
            remaining = Duration;
        }

        public void Stop()
        {
            speaking = null;
            remaining = -1f;
        }

        private void Update()
        {
            if (speaking == null)
            {
                return;
            }
            remaining -= Time.deltaTime;
            if (remaining <= 0f)
            {
                speaking = null;
                OnSpeaked?.Invoke();
            }
        }
    }
}
