/*
 * On Start, shows the injected dialog with the serialized title, subtitle and content, and wires
 * the dialog's two buttons to the node's Confirm and Cancel.
 */
using TellaDor;
using UnityEngine;
using Zenject;

namespace RouteCreator
{
    public class ConfirmPopupUI : MonoBehaviour
    {
        [Inject]
        private TMRuntimeDialog dialog;

        [SerializeField]
        private ConfirmPopup node;

        [SerializeField]
        private string title;

        [SerializeField]
        private string subtitle;

        /// <summary>
        /// The owning node writes this right after creating the popup; the value is read only once,
        /// in Start.
        /// </summary>
        public string Subtitle
        {
            get => subtitle;
            set => subtitle = value;
        }

        [SerializeField]
        private string content;

        private void Start()
        {
            dialog.ShowDialog(title, subtitle, content, node.Confirm, node.Cancel);
        }
    }
}
