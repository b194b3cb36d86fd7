/*
 * On Start, opens the edit-route panel with the node's editor and turns the keyboard map off.
 * Close turns the keyboard map back on and collapses the popup node.
 */
using UnityEngine;
using Zenject;

namespace RouteCreator
{
    public class EditRoutePopupUI : MonoBehaviour
    {
        [SerializeField]
        private EditRoutePopup node;

        [SerializeField]
        private TrainingManager.EditRoutePanelController panel;

        private void Start()
        {
            Setup();
        }

        private void Setup()
        {
            panel.Open(node.Editor);
            panel.SetKeyboardMapEnabled(false);
        }

        public void Close()
        {
            panel.SetKeyboardMapEnabled(true);
            node.Collapse();
        }
    }
}
