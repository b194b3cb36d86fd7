using RouteCreator;
using UnityEngine;
using UnityEngine.Events;

namespace TrainingManager
{
    /// <summary>
    /// The panel where a finished route is edited: it keeps the route's editor while open, and
    /// whether the keyboard map is on. Its close button runs onClose.
    /// </summary>
    public class EditRoutePanelController : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent onClose;

        public IRouteEditor Editor { get; private set; }
        public bool IsOpen { get; private set; }
        public bool KeyboardMapEnabled { get; private set; } = true;

        public void Open(IRouteEditor editor)
        {
            Editor = editor;
            IsOpen = true;
        }

        public void SetKeyboardMapEnabled(bool enabled)
        {
            KeyboardMapEnabled = enabled;
        }

        public void Close()
        {
            IsOpen = false;
            onClose?.Invoke();
        }

        private void OnGUI()
        {
            if (!IsOpen)
            {
                return;
            }

            GUILayout.Label("Edit route");
            if (GUILayout.Button("Close"))
            {
                Close();
            }
        }
    }
}
