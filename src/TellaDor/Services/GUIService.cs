using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// The indications message window: shows one message until it is hidden.
    /// </summary>
    public class GUIService : MonoBehaviour, IGUIService
    {
        private string message;

        public void ShowMessage(string message)
        {
            this.message = message;
        }

        public void HideMessage()
        {
            message = null;
        }

        private void OnGUI()
        {
            if (message != null)
            {
                GUILayout.Label(message);
            }
        }
    }
}
